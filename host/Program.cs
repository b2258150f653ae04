using System;
using System.Globalization;
using UnityEngine;

// The start: loads the first scene and runs the frame loop, reading one command a line from standard input:
//   KEY[+KEY...] [SECONDS]  hold those KeyCodes together (one frame when no time is given)
//   wait SECONDS   run frames
//   look           print the name and text of every text on screen (active, shown, not faded, moved or shrunk out)
public static class Program {
	public static int Main(string[] args) {
		Engine.SceneLoading += name => Console.WriteLine("[scene] " + name);
		if (args.Length > 0) {	// a scene to start from instead of the splash screen; the test bed takes the rest as its flags
			TestbedScene.Flags = args[1..];
		}
		Scenes.Start(args.Length > 0 ? args[0] : Scenes.First);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
			Run(line.Trim());
		}
		return 0;
	}

	public static void Run(string line) {
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return;
		}
		float seconds = words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 0f;
		string[] names = words[0].Split('+');
		if (words[0] == "wait") {
			Engine.Run(seconds);
		} else if (words[0] == "look") {
			foreach (tk2dTextMesh mesh in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>()) {
				Vector3 at = mesh.transform.position;
				Vector3 size = mesh.transform.lossyScale;
				bool onScreen = Mathf.Abs(at.x) <= C.HalfScreenWidth && Mathf.Abs(at.y) <= C.HalfScreenHeight && size.x != 0f && size.y != 0f;
				if (onScreen && mesh.gameObject.activeInHierarchy && mesh.GetComponent<Renderer>().enabled && mesh.color.a > 0f && mesh.text != "") {
					Console.WriteLine(mesh.name + ": " + mesh.text);
				}
			}
		} else if (Array.TrueForAll(names, name => Enum.TryParse(name, true, out KeyCode _))) {
			KeyCode[] keys = Array.ConvertAll(names, name => Enum.Parse<KeyCode>(name, true));
			Array.ForEach(keys, key => Input.SetKey(key, true));
			if (seconds > 0f) {
				Engine.Run(seconds);
			} else {
				Engine.Step();
			}
			Array.ForEach(keys, key => Input.SetKey(key, false));
		} else {
			Console.WriteLine("unknown command: " + line);
		}
	}
}
