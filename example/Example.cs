// The start: plays the host's part for the game. It registers the levels, loads the main menu, runs
// the frames (50 per second) and reads typed commands, one a line:
//   tap X Y|NAME, press X Y|NAME, move X Y, release, key KEYCODE, type TEXT, done, wait SECONDS, look, quit
// X and Y are screen pixels (1024 x 768, origin bottom left); NAME is a game object's name or the
// label of a GUI button.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Example {
	static GameServer server;

	public static void Main(string[] args) {
		string service = null, prefs = "prefs.json";
		for (var i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--service") service = args[i + 1];
			else if (args[i] == "--prefs") prefs = args[i + 1];
		}
		Start(service, prefs);
		Console.WriteLine("service " + Singelton<ServiceClient>.Instance.serviceUrl + ", prefs " + prefs);
		string line;
		while ((line = Console.ReadLine()) != null) {
			var output = Run(line);
			if (output == null) break;
			Console.Write(output);
		}
		Engine.Quit();
		if (server != null) server.Stop();
	}

	// Starts the game afresh: without a service URL the service stand-in runs in-process and keeps its
	// state in a file named after the prefs file (prefs.json: prefs.service.json).
	public static void Start(string serviceUrl, string prefs) {
		Engine.Reset();
		PlayerPrefs.path = prefs;
		if (server != null) server.Stop();
		server = null;
		if (serviceUrl == null) {
			server = new GameServer(System.IO.Path.ChangeExtension(prefs, ".service" + System.IO.Path.GetExtension(prefs)));
			serviceUrl = server.Start();
		}
		Engine.AddLevel("MainMenu", Scenes.MainMenu);
		Engine.AddLevel("Duel", Scenes.Duel);
		for (var i = 1; i <= 3; i++) {
			var level = i;
			Engine.AddLevel("Level" + level, () => Scenes.Level(level));
		}
		Singelton<ServiceClient>.Instance.serviceUrl = serviceUrl;
		Application.LoadLevel(0);
		Engine.Step();
		Engine.Step();
	}

	static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	static Vector2? Point(string[] words) {
		if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var x))
			return new Vector2(x, Number(words[2]));
		var name = string.Join(" ", words.Skip(1));
		var go = UnityEngine.Object.FindObjectsOfType<GameObject>().LastOrDefault(g => g.name == name);
		if (go != null) return (go.layer == LayerMask.NameToLayer("UI") ? Toolkit.FindUICamera() : Camera.main).WorldToScreenPoint(go.transform.position);
		var button = GUI.drawn.LastOrDefault(d => d.kind == "button" && d.text == name);
		if (button != null) return new Vector2(button.rect.center.x, Screen.height - button.rect.center.y);
		return null;
	}

	static void Frames(float seconds) {
		for (var i = 0; i < Mathf.Max(1, Mathf.RoundToInt(seconds / Engine.frameTime)); i++) Engine.Step();
	}

	// Carries out one command and answers what it prints; null for quit.
	public static string Run(string line) {
		var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return "";
		var keyboard = TouchScreenKeyboard.current;
		switch (words[0]) {
			case "tap":
			case "press":
				var point = Point(words);
				if (point == null) return "nothing called " + string.Join(" ", words.Skip(1)) + "\n";
				Input.Press(point.Value);
				Engine.Step();
				if (words[0] == "tap") {
					Input.Release();
					Engine.Step();
					Engine.Step();
				}
				break;
			case "move":
				Input.Move(new Vector2(Number(words[1]), Number(words[2])));
				Engine.Step();
				break;
			case "release":
				Input.Release();
				Engine.Step();
				break;
			case "key":
				Input.PressKey((KeyCode) Enum.Parse(typeof(KeyCode), words[1]));
				Engine.Step();
				break;
			case "type":
			case "done":
				if (keyboard == null || !keyboard.active) return "no keyboard is open\n";
				if (words[0] == "done") keyboard.done = true;
				else keyboard.text += line.Trim().Substring(5);
				Engine.Step();
				break;
			case "wait":
				Frames(Number(words[1]));
				break;
			case "look":
				return Look();
			case "quit":
				return null;
			default:
				return "commands: tap X Y|NAME, press X Y|NAME, move X Y, release, key KEYCODE, type TEXT, done, wait SECONDS, look, quit\n";
		}
		return "";
	}

	static string Path(Transform t) {
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}

	// The level, the active texts, the disabled controls, the main camera, the balls, the GUI drawn
	// in the last frame and the sounds that play.
	public static string Look() {
		var look = new StringBuilder("level " + Application.loadedLevelName + "\n");
		foreach (var text in UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(t => !string.IsNullOrEmpty(t.text)))
			look.Append("text " + Path(text.transform) + ": " + text.text.Replace("\n", " / ") + "\n");
		foreach (var control in UnityEngine.Object.FindObjectsOfType<UIComponent>().Where(c => !c.Enabled))
			look.Append("disabled " + Path(control.transform) + "\n");
		var main = Camera.main;
		if (main != null && !main.orthographic) look.Append("camera at " + main.transform.position + " looking " + main.transform.forward + "\n");
		foreach (var body in UnityEngine.Object.FindObjectsOfType<Rigidbody>())
			look.Append("body " + body.name + " at " + body.transform.position + (body.isKinematic ? " replaying" : body.IsSleeping() ? "" : " moving") + "\n");
		foreach (var drawn in GUI.drawn) look.Append("gui " + drawn + "\n");
		foreach (var source in UnityEngine.Object.FindObjectsOfType<AudioSource>()) {
			if (source.isPlaying) look.Append("audio " + source.name + ": " + source.clip.name + " volume " + source.volume.ToString("0.00", CultureInfo.InvariantCulture) + "\n");
			foreach (var shot in source.oneShots.Keys) look.Append("audio " + source.name + ": " + shot.name + " once\n");
		}
		return look.ToString();
	}
}
