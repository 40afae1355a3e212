// Stand-in for Unity's cameras, rendering parts, audio and immediate-mode GUI. Nothing is drawn or
// played: renderers, materials and meshes keep their state, textures hold real pixels, audio sources
// keep time, and what GUI calls drew in the last frame is kept for the host to print.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Camera : Behaviour {
		public float fieldOfView = 60;
		public bool orthographic;
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;
		public float aspect { get { return (float) Screen.width / Screen.height; } }

		public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }

		float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToViewportPoint(Vector3 p) {
			var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			var h = HalfHeight(l.z);
			return new Vector3(0.5f + l.x / (2 * h * aspect), 0.5f + l.y / (2 * h), l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) {
			var h = HalfHeight(v.z);
			return transform.position + transform.rotation * new Vector3((v.x - 0.5f) * 2 * h * aspect, (v.y - 0.5f) * 2 * h, v.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Ray ScreenPointToRay(Vector3 s) {
			var near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}
	}

	public struct LayerMask {
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
		/// <summary>
		/// Only "Default" and "UI" are known here, and every other name gives -1. Unity instead
		/// resolves its other built-in layers, such as Water, and any project-defined layer names
		/// to their numbers.
		/// </summary>
		public static int NameToLayer(string name) { return name == "Default" ? 0 : name == "UI" ? 5 : -1; }
	}

	public class Renderer : Component {
		Material shared;
		public bool enabled { get; set; } = true;
		public int sortingLayerID { get; set; }
		public int sortingOrder { get; set; }
		public Material sharedMaterial { get { return shared; } set { shared = value; } }
		public Material material { get { return shared ?? (shared = new Material()); } set { shared = value; } }
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class TextMesh : Component {
		string shown = "";
		public string text { get { return shown; } set { shown = value ?? ""; } }
		public Color color { get; set; } = Color.white;
		public bool richText { get; set; } = true;
	}

	public class Material : Object {
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>(), offsets = new Dictionary<string, Vector2>();
		public Texture mainTexture { get; set; }
		public void SetTextureScale(string property, Vector2 scale) { scales[property] = scale; }
		public void SetTextureOffset(string property, Vector2 offset) { offsets[property] = offset; }
		public Vector2 GetTextureScale(string property) { return scales.TryGetValue(property, out var v) ? v : Vector2.one; }
		public Vector2 GetTextureOffset(string property) { return offsets.TryGetValue(property, out var v) ? v : Vector2.zero; }
	}

	public enum TextureFormat { RGBA32 = 4 }

	public class Texture : Object {
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture {
		Color[] pixels;

		public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipmap = true) {
			this.width = width;
			this.height = height;
			pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
		}

		// A blank texture of the size in a PNG header; null for data that is no PNG.
		internal static Texture2D FromPng(byte[] data) {
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return null;
			Func<int, int> read = i => data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3];
			return new Texture2D(read(16), read(20));
		}

		public Color[] GetPixels(int miplevel = 0) { return (Color[]) pixels.Clone(); }
		public void SetPixels(Color[] colors, int miplevel = 0) {
			if (colors.Length != pixels.Length) throw new ArgumentException("SetPixels: wrong array size");
			pixels = (Color[]) colors.Clone();
		}
		public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		/// <summary>
		/// This does nothing here, whereas Unity uploads the pixels to the graphics card. Pixel
		/// reads in this stub already see SetPixels without it.
		/// </summary>
		public void Apply() { }
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect textureRect { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, textureRect = rect, name = texture.name }; }
	}

	public class Mesh : Object {
		Vector3[] vertexArray = new Vector3[0], normalArray = new Vector3[0];
		Vector2[] uvArray = new Vector2[0];
		Color[] colorArray = new Color[0];
		Vector4[] tangentArray = new Vector4[0];
		int[] triangleArray = new int[0];

		public Vector3[] vertices { get { return (Vector3[]) vertexArray.Clone(); } set { vertexArray = (Vector3[]) value.Clone(); RecalculateBounds(); } }
		public Vector3[] normals { get { return (Vector3[]) normalArray.Clone(); } set { normalArray = (Vector3[]) value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[]) uvArray.Clone(); } set { uvArray = (Vector2[]) value.Clone(); } }
		public Color[] colors { get { return (Color[]) colorArray.Clone(); } set { colorArray = (Color[]) value.Clone(); } }
		public Vector4[] tangents { get { return (Vector4[]) tangentArray.Clone(); } set { tangentArray = (Vector4[]) value.Clone(); } }
		public int[] triangles {
			get { return (int[]) triangleArray.Clone(); }
			set {
				// Out-of-range indices throw here, whereas Unity logs an error instead of
				// throwing.
				if (value.Any(i => i < 0 || i >= vertexArray.Length)) throw new ArgumentException("triangles refer to vertices out of bounds");
				triangleArray = (int[]) value.Clone();
			}
		}
		public int vertexCount { get { return vertexArray.Length; } }
		public Bounds bounds { get; set; }

		public void RecalculateBounds() {
			if (vertexArray.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(vertexArray[0], Vector3.zero);
			foreach (var v in vertexArray) b.Encapsulate(v);
			bounds = b;
		}
		public void Optimize() { }
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
	}

	public class ParticleSystem : Component { }

	public class Animator : Behaviour {
		// The triggers set so far, in order: the host reads them (no animation is played).
		public readonly List<string> triggers = new List<string>();
		public void SetTrigger(string name) { triggers.Add(name); }
	}

	public class AudioClip : Object {
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, length = (float) lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour {
		// Clips started by PlayOneShot that still sound, with their remaining time.
		public readonly Dictionary<AudioClip, float> oneShots = new Dictionary<AudioClip, float>();
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public float time { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() {
			time = 0;
			isPlaying = clip != null;
		}
		public void Stop() {
			isPlaying = false;
			time = 0;
		}
		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1) {
			// volumeScale is ignored. A clip already sounding as a one-shot just has its remaining
			// time reset, unlike Unity, where each call plays another overlapping copy.
			if (oneShot != null) oneShots[oneShot] = oneShot.length;
		}

		internal static void Advance(float delta) {
			foreach (var source in FindObjectsOfType<AudioSource>()) {
				foreach (var shot in source.oneShots.Keys.ToList()) if ((source.oneShots[shot] -= delta) <= 0) source.oneShots.Remove(shot);
				if (!source.isPlaying || !source.enabled) continue;
				source.time += delta;
				if (source.time < source.clip.length) continue;
				if (source.loop) source.time %= Mathf.Max(source.clip.length, 0.001f);
				else source.Stop();
			}
		}
	}

	public class GUIStyleState {
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class GUIStyle {
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public int fontSize;
	}

	public class GUI {
		public delegate void WindowFunction(int id);

		public class Drawn {
			public string kind, text;
			public Rect rect;
			public override string ToString() {
				return kind + " '" + text + "' at " + (int) rect.center.x + " " + (Screen.height - (int) rect.center.y) + " (" + (int) rect.width + "x" + (int) rect.height + ")";
			}
		}

		// What OnGUI drew in the last frame, in screen positions (origin bottom left) for the host.
		public static readonly List<Drawn> drawn = new List<Drawn>();
		static Vector2 offset;

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		internal static void BeginFrame() { drawn.Clear(); }

		/// <summary>
		/// Rects are recorded with only the window offset added. GUI.matrix is kept but never
		/// applied, unlike Unity, which draws controls through it, so a scaled GUI is recorded at
		/// its unscaled positions and sizes.
		/// </summary>
		static Rect Add(string kind, Rect rect, string text) {
			rect.position += offset;
			drawn.Add(new Drawn { kind = kind, rect = rect, text = text });
			return rect;
		}

		public static void Label(Rect rect, string text) { Add("label", rect, text); }
		public static void Label(Rect rect, string text, GUIStyle style) { Add("label", rect, text); }
		public static bool Button(Rect rect, string text) { return Button(rect, text, null); }
		public static bool Button(Rect rect, string text, GUIStyle style) {
			var r = Add("button", rect, text);
			var mouse = Input.mousePosition;
			return Input.GetMouseButtonUp(0) && r.Contains(new Vector2(mouse.x, Screen.height - mouse.y));
		}
		public static void DrawTextureWithTexCoords(Rect rect, Texture texture, Rect texCoords) { Add("texture", rect, texture != null ? texture.name : ""); }
		public static Rect Window(int id, Rect rect, WindowFunction func, string title) {
			Add("window", rect, title);
			offset = rect.position;
			try { func(id); } finally { offset = Vector2.zero; }
			return rect;
		}
	}

	public static class GUIUtility {
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot) {
			GUI.matrix = Matrix4x4.Translate(pivot) * Matrix4x4.Scale(new Vector3(scale.x, scale.y, 1)) * Matrix4x4.Translate(-(Vector3) pivot) * GUI.matrix;
		}
	}
}
