// Stand-in for UnityEngine.Application (Unity can't be had here): data folder, level loading through Engine, quit request.
using System;
using System.IO;

namespace UnityEngine {
	public static class Application {
		public static string persistentDataPath {
			get {
				// Unlike Unity, a set GAME_DATA_DIR overrides the folder, and every read creates
				// it.
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "ShipEmDown");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static int targetFrameRate { get; set; } = -1;
		public static void LoadLevel(string name) => Engine.QueueLoad(name, null);
		public static void Quit() => Engine.RequestQuit();
	}
}
