// Stand-in for Unity's player loop and runtime services: the frame (lifecycle messages, coroutines,
// physics steps, level loading), Time, Application, Input, Screen, PlayerPrefs, Resources, WWW,
// SystemInfo and Debug. Nothing is drawn: the host (example/) registers the levels, calls Step once
// per frame and feeds the input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine {
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static bool loading;
		internal static int pendingLevel = -1;
		static float fixedAccumulator;
		static int fixedSteps;

		/// <summary>
		/// Each Step advances the clocks by this fixed amount times Time.timeScale, however much
		/// real time passes, unlike Unity, where deltaTime follows the measured frame time.
		/// </summary>
		public static float frameTime = 0.02f;

		public static void AddLevel(string name, Action build) { levels.Add(new KeyValuePair<string, Action>(name, build)); }
		internal static int LevelIndex(string name) { return levels.FindIndex(l => l.Key == name); }
		internal static int levelCount { get { return levels.Count; } }

		// Builds objects the way a scene file does: fields are set before Awake and OnEnable run.
		public static void Build(Action build) {
			loading = true;
			try { build(); } finally { loading = false; }
			foreach (var go in objects.ToArray()) if (go.activeInHierarchy) Activate(go);
		}

		public static void Step() {
			Time.frameCount++;
			Input.BeginFrame();
			var delta = frameTime * Time.timeScale;
			Time.deltaTime = delta;
			Time.time += delta;
			foreach (var b in Behaviours(false).ToList()) if (!b.started && b.enabled && !b.destroyed) { b.started = true; Call(b, "Start", null); }
			fixedAccumulator += delta;
			while (fixedAccumulator >= Time.fixedDeltaTime) {
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Each("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				fixedSteps++;
				Resume(true);
			}
			Time.deltaTime = delta;
			Each("Update");
			Resume(false);
			Each("LateUpdate");
			AudioSource.Advance(frameTime);
			GUI.BeginFrame();
			Each("OnGUI");
			EndOfFrame();
		}

		public static void Quit() {
			foreach (var b in Behaviours(false)) Call(b, "OnApplicationQuit", null);
			EndOfFrame();
			PlayerPrefs.Save();
		}

		// Removes every object, coroutine and pending load and sets the clocks back, for a fresh start.
		public static void Reset() {
			foreach (var go in objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
			coroutines.Clear();
			destroyQueue.Clear();
			pendingLevel = -1;
			Time.time = 0;
			Time.timeScale = 1;
			fixedAccumulator = 0;
			Input.Reset();
		}

		static IEnumerable<MonoBehaviour> Behaviours(bool started = true) {
			foreach (var go in objects.ToArray())
				foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
					if (!b.destroyed && b.awake && b.enabled && go.activeInHierarchy && (b.started || !started)) yield return b;
		}

		static void Each(string method) {
			foreach (var b in Behaviours().ToList()) if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Call(b, method, null);
		}

		static MethodInfo Find(Type type, string name) {
			var key = (type, name);
			if (!methods.TryGetValue(key, out var found)) {
				for (var t = type; t != null && found == null; t = t.BaseType)
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				methods[key] = found;
			}
			return found;
		}

		internal static bool Call(MonoBehaviour target, string name, object arg) {
			var method = Find(target.GetType(), name);
			if (method == null) return false;
			try {
				var parameters = method.GetParameters();
				var result = method.Invoke(target, parameters.Length == 0 ? null : new[] { arg });
				if (result is IEnumerator routine) target.StartCoroutine(routine);
			} catch (TargetInvocationException ex) {
				Debug.LogError(ex.InnerException);
			} catch (ArgumentException ex) {
				Debug.LogError(name + ": " + ex.Message);
			}
			return true;
		}

		internal static void Activate(GameObject go) {
			foreach (var b in go.components.OfType<Behaviour>().ToArray()) {
				if (b.destroyed || !go.activeInHierarchy) continue;
				if (!b.awake) {
					b.awake = true;
					if (b is MonoBehaviour m) Call(m, "Awake", null);
				}
				if (b.enabled && !b.onEnableCalled && !b.destroyed) SetEnabled(b, true);
			}
		}

		internal static void Deactivate(GameObject go) {
			foreach (var b in go.components.OfType<Behaviour>().ToArray()) if (b.onEnableCalled) SetEnabled(b, false);
			foreach (var c in coroutines) if (c.owner.gameObject == go) c.done = true;
		}

		internal static void SetEnabled(Behaviour b, bool value) {
			if (b.onEnableCalled == value) return;
			b.onEnableCalled = value;
			if (b is MonoBehaviour m) Call(m, value ? "OnEnable" : "OnDisable", null);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			var c = new Coroutine { owner = owner, routine = routine };
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner) {
			foreach (var c in coroutines) if (c.owner == owner) c.done = true;
		}

		static void Advance(Coroutine c) {
			try {
				if (!c.routine.MoveNext()) {
					c.done = true;
					return;
				}
			} catch (Exception ex) {
				Debug.LogError(ex);
				c.done = true;
				return;
			}
			c.waitFor = c.routine.Current;
			c.resumeFrame = c.waitFor is WaitForFixedUpdate ? fixedSteps : Time.frameCount;
			if (c.waitFor is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
		}

		static bool Ready(Coroutine c, bool fixedStep) {
			if (c.waitFor is WaitForFixedUpdate) return fixedStep && fixedSteps > c.resumeFrame;
			if (fixedStep || Time.frameCount <= c.resumeFrame) return false;
			switch (c.waitFor) {
				case WaitForSeconds _: return Time.time >= c.resumeTime;
				case Coroutine other: return other.done;
				case WWW www: return www.Finish();
				default: return true;
			}
		}

		static void Resume(bool fixedStep) {
			foreach (var c in coroutines.ToArray()) {
				if (!c.done && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)) c.done = true;
				if (!c.done && Ready(c, fixedStep)) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void EndOfFrame() {
			if (pendingLevel >= 0) {
				var index = pendingLevel;
				pendingLevel = -1;
				foreach (var go in objects.Where(g => g.transform.parent == null && !g.keep).ToArray()) DestroyNow(go);
				Application.loadedLevel = index;
				Application.loadedLevelName = levels[index].Key;
				Build(levels[index].Value);
				foreach (var b in Behaviours(false).ToList()) Call(b, "OnLevelWasLoaded", index);
			}
			while (destroyQueue.Count > 0) {
				var o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
		}

		static void DestroyNow(Object o) {
			if (o.destroyed) return;
			if (o is GameObject go) {
				var all = go.Hierarchy().ToList();
				if (go.activeInHierarchy) foreach (var g in all) Deactivate(g);
				foreach (var g in all) {
					foreach (var b in g.components.OfType<MonoBehaviour>().ToArray()) if (b.awake) Call(b, "OnDestroy", null);
					foreach (var c in g.components) c.destroyed = true;
					g.destroyed = true;
					objects.Remove(g);
				}
				go.transform.SetParent(null, false);
			} else if (o is Component c) {
				if (c is Behaviour b && b.onEnableCalled) SetEnabled(b, false);
				if (c is MonoBehaviour m) {
					StopCoroutines(m);
					if (m.awake) Call(m, "OnDestroy", null);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			} else {
				o.destroyed = true;
			}
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1;
	}

	public enum RuntimePlatform { LinuxPlayer }
	public enum DeviceType { Desktop }
	public enum SystemLanguage { English, German, Spanish, French, Italian, Dutch, Portuguese, Russian, Polish, Swedish, Danish, Norwegian, Finnish, Turkish, Czech, Greek, Hungarian, Japanese, Korean, Chinese, Unknown }

	public static class Application {
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static int levelCount { get { return Engine.levelCount; } }
		/// <summary>
		/// Always true here, while Unity gives false for code run in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Fixed here: Unity reports the real platform, for instance true on Android and iOS, so
		/// mobile-only branches never run in this stub.
		/// </summary>
		public static bool isMobilePlatform { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		/// <summary>
		/// Stored but ignored here, unlike Unity, where it caps how often frames run; frames run
		/// only when the host calls Step.
		/// </summary>
		public static int targetFrameRate { get; set; }
		public static SystemLanguage systemLanguage {
			get {
				var culture = CultureInfo.CurrentUICulture;
				while (!culture.Parent.Equals(CultureInfo.InvariantCulture) && !culture.Equals(CultureInfo.InvariantCulture)) culture = culture.Parent;
				return Enum.TryParse(culture.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
			}
		}
		public static void LoadLevel(int index) {
			if (index < 0 || index >= levelCount) Debug.LogError("level " + index + " is not in the build");
			else Engine.pendingLevel = index;
		}
		public static void LoadLevel(string name) { LoadLevel(Engine.LevelIndex(name)); }
	}

	public static class Screen {
		/// <summary>
		/// Settable here with fixed defaults, whereas Unity's width and height are read-only and
		/// give the real screen size.
		/// </summary>
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended }
	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}

	public static class Input {
		static bool hostDown, down, wasDown;
		static Vector2 hostPosition, position, lastPosition;
		static readonly HashSet<KeyCode> hostKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();

		// The host's side: one pointer that is touch 0 and mouse button 0 at once, and keys.
		public static void Press(Vector2 at) { hostPosition = at; hostDown = true; }
		public static void Move(Vector2 to) { hostPosition = to; }
		public static void Release() { hostDown = false; }
		public static void PressKey(KeyCode key) { hostKeys.Add(key); }
		internal static void Reset() { hostDown = down = wasDown = false; hostKeys.Clear(); keys.Clear(); }

		internal static void BeginFrame() {
			wasDown = down;
			down = hostDown;
			lastPosition = position;
			position = hostPosition;
			keys.Clear();
			keys.UnionWith(hostKeys);
			hostKeys.Clear();
		}

		/// <summary>
		/// Ignored here: touches never holds more than the one host pointer, while Unity reports
		/// every finger when multi-touch is on.
		/// </summary>
		public static bool multiTouchEnabled { get; set; }
		public static Vector3 mousePosition { get { return position; } }
		/// <summary>
		/// Only button 0 ever reads as pressed here; Unity also reports the right and middle
		/// buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && down; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down && !wasDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !down && wasDown; }
		public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && keys.Contains(key); }
		public static Touch[] touches {
			get {
				if (!down && !wasDown) return new Touch[0];
				var phase = !wasDown ? TouchPhase.Began : !down ? TouchPhase.Ended : position != lastPosition ? TouchPhase.Moved : TouchPhase.Stationary;
				return new[] { new Touch { position = position, phase = phase } };
			}
		}
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable }

	public class TouchScreenKeyboard {
		// The keyboard that the host types into: the last one opened and still active.
		public static TouchScreenKeyboard current { get; private set; }
		public static bool hideInput { get; set; }
		public string text { get; set; }
		public bool done { get; set; }
		public bool active { get; set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false) {
			// The keyboard type, autocorrection, multiline and secure flags are ignored here;
			// Unity passes them to the on-screen keyboard.
			current = new TouchScreenKeyboard { text = text ?? "", active = true };
			return current;
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public static class SystemInfo {
		/// <summary>
		/// A new value on each run here, while Unity's stays the same for the device across runs.
		/// </summary>
		static readonly string id = Guid.NewGuid().ToString("N");
		public static string deviceUniqueIdentifier { get { return id; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return "PC"; } }
		public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
	}

	public static class PlayerPrefs {
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;

		// The host names the file: it is read now and written by Save.
		public static string path {
			get { return file; }
			set {
				file = value;
				values = (File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : null) ?? new Dictionary<string, object>();
			}
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) && !(v is string) ? Convert.ToInt32(v) : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
		/// <summary>
		/// Writes nothing until the host has set path; Unity saves to the platform's own preference
		/// storage without being given a file.
		/// </summary>
		public static void Save() { if (file != null) File.WriteAllText(file, JsonConvert.SerializeObject(values, Formatting.Indented)); }
	}

	public class TextAsset : Object {
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources {
		// Loads from the Resources folder beside the program: text files as TextAsset, PNG files as a
		// blank Texture2D of the size in their header (art is not decoded).
		public static Object Load(string path) {
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			Object asset = null;
			if (File.Exists(file + ".csv")) asset = new TextAsset(File.ReadAllText(file + ".csv"));
			else if (File.Exists(file + ".txt")) asset = new TextAsset(File.ReadAllText(file + ".txt"));
			else if (File.Exists(file + ".png")) asset = Texture2D.FromPng(File.ReadAllBytes(file + ".png"));
			if (asset != null) asset.name = Path.GetFileName(path);
			return asset;
		}
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
	}

	public class WWW {
		static readonly HttpClient client = new HttpClient();
		readonly Task<byte[]> request;
		string failure;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			request = Task.Run(async () => {
				try {
					var message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (postData != null) message.Content = new ByteArrayContent(postData);
					foreach (var h in headers ?? new Dictionary<string, string>())
						if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null) message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					var response = await client.SendAsync(message);
					if (!response.IsSuccessStatusCode) failure = (int) response.StatusCode + " " + response.ReasonPhrase;
					return await response.Content.ReadAsByteArrayAsync();
				} catch (Exception ex) {
					failure = ex.Message;
					return null;
				}
			});
		}

		// The frame that resumes a coroutine waiting for this request waits for its answer.
		internal bool Finish() { return request.Wait(TimeSpan.FromSeconds(10)); }

		public bool isDone { get { return request.IsCompleted; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? request.Result ?? new byte[0] : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { return Texture2D.FromPng(bytes) ?? new Texture2D(8, 8); } }
	}
}
