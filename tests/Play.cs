using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

// Drives the start (example/) the way a user types its commands, in this process.
static class Play {
	public static string Start(string prefs = "{}", string service = null) {
		var file = Path.GetTempFileName();
		File.WriteAllText(file, prefs);
		return Open(file, service);
	}

	public static string Open(string file, string service) {
		Example.Start(service, file);
		Do("wait 0.5");
		return file;
	}

	// Starts as the player of a device of its own, named when a name is given.
	public static string Player(string device, string service, string name = null) {
		var file = Start(JsonConvert.SerializeObject(new Dictionary<string, string> { { "Device", "{\"id\":\"" + device + "\",\"platform\":\"LinuxPlayer\"}" } }), service);
		if (name != null) Singelton<ServiceClient>.Instance.Register(name, null);
		Do("wait 0.1");
		return file;
	}

	public static SocialController Social { get { return Singelton<SocialController>.Instance; } }

	public static string Do(params string[] commands) {
		return string.Concat(commands.Select(Example.Run));
	}

	public static T Find<T>() where T : UnityEngine.Object {
		return UnityEngine.Object.FindObjectsOfType<T>().Last();
	}

	// Aims at a point this many pixels above the ball's centre, then holds the shoot button.
	public static void Shoot(float aim, float hold) {
		var ball = Singelton<BallController>.Instance.transform.position;
		Do("press Ball", "wait 0.1");
		var current = Camera.main.WorldToScreenPoint(Singelton<BallController>.Instance.hitPoint).y - Camera.main.WorldToScreenPoint(ball).y;
		Do("move 512 " + (384 + aim - current), "release", "press 816 192", "wait " + hold, "release");
	}

	// Shows and dismisses an alert of its own, so that no earlier alert counts as a duplicate.
	public static void FreshAlerts() {
		Helper.ShowAlert("Test", Guid.NewGuid().ToString());
		Do("wait 0.1", "tap Okay");
	}

	// What the game logs while the action runs.
	public static string Log(Action action) {
		var log = new StringWriter();
		var error = Console.Error;
		Console.SetError(log);
		try {
			action();
		} finally {
			Console.SetError(error);
		}
		return log.ToString();
	}
}
