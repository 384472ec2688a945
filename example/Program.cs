// The start. No Unity runs here, so this does the engine's host part: it registers the scenes, boots
// into the one asked for, and runs the player loop at 1/60 s a frame on input typed a line at a time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program {
	const float FrameTime = 1 / 60f;

	public static int Main(string[] args) {
		if (args.Length != 1 || !Scenes.all.ContainsKey(args[0])) {
			Console.WriteLine("usage: dotnet run --project example -- " + string.Join("|", Scenes.all.Keys));
			return 1;
		}
		Boot(args[0]);
		for (string line; !Application.quitRequested && (line = Console.ReadLine()) != null;)
			Console.WriteLine(Run(line));
		return 0;
	}

	/// <summary>A boot scene whose Setup loads the scene, as a phone or headset build would.</summary>
	public static void Boot(string scene) {
		foreach (var entry in Scenes.all)
			SceneManager.scenes[entry.Key] = entry.Value;
		PlayerLoop.Clear();
		Application.quitRequested = false;
		GameObject boot = new GameObject("Boot");
		boot.AddComponent<Camera>();
		boot.AddComponent<Setup>().SceneToLoad = scene;
		PlayerLoop.Frame(FrameTime);
	}

	/// <summary>Runs one line of input: an optional frame count, then what is held during those
	/// frames. Returns the status line, or names the word that it does not know and runs nothing.</summary>
	public static string Run(string line) {
		List<string> words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
		int frames = 1;
		if (words.Count > 0 && int.TryParse(words[0], out frames))
			words.RemoveAt(0);
		else
			frames = 1;
		List<KeyCode> keys = new List<KeyCode>();
		Vector3? acceleration = null;
		Vector2? touch = null;
		Vector3 mouse = Vector3.zero;
		float scroll = 0;
		foreach (string word in words) {
			string[] setting = word.Split('=');
			float[] v = setting.Length == 2 ? Numbers(setting[1]) : null;
			if (Enum.IsDefined(typeof(KeyCode), word))
				keys.Add(Enum.Parse<KeyCode>(word));
			else if (setting[0] == "accel" && v?.Length == 3)
				acceleration = new Vector3(v[0], v[1], v[2]);
			else if (setting[0] == "touch" && v?.Length == 2)
				touch = new Vector2(v[0], v[1]);
			else if (setting[0] == "mouse" && v?.Length == 2)
				mouse = new Vector3(v[0], v[1], 0);
			else if (setting[0] == "scroll" && v?.Length == 1)
				scroll = v[0];
			else
				return "unknown input: " + word;
		}
		for (int i = 0; i < frames && !Application.quitRequested; i++) {
			Input.held.Clear();
			Input.held.UnionWith(keys);
			if (acceleration != null)
				Input.accelerationEvents = new[] { new AccelerationEvent { acceleration = acceleration.Value, deltaTime = FrameTime } };
			Input.touches = touch == null ? new Touch[0] : new[] { new Touch { deltaPosition = touch.Value } };
			Input.mousePosition += mouse;
			Input.mouseScrollDelta = new Vector2(0, scroll);
			PlayerLoop.Frame(FrameTime);
		}
		return Status();
	}

	static float[] Numbers(string text) {
		try {
			return text.Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
		} catch (FormatException) {
			return null;
		}
	}

	/// <summary>The game time, each slug's head, and where the scene has them the camera, the info text and the animator's state.</summary>
	static string Status() {
		List<string> status = new List<string> { "time " + Time.time.ToString("F2") };
		status.AddRange(Object.FindObjectsOfType<SlugMove>().Select(move => "head " + move.bones[0].transform.position));
		status.AddRange(Object.FindObjectsOfType<SlugMovement>().Select(slug => "head " + slug.bones[0].transform.position));
		Camera camera = Object.FindObjectOfType<Camera>();
		if (camera)
			status.Add("camera " + camera.transform.position + " " + camera.transform.rotation);
		Text info = Object.FindObjectOfType<Text>();
		if (info)
			status.Add("info " + info.text);
		Animator animator = Object.FindObjectOfType<Animator>();
		if (animator)
			status.Add("animator " + animator.state);
		return string.Join(" | ", status);
	}
}
