// Stand-in for UnityEngine.Screen (Unity can't be had here): a pretend display offering common 16:9 and 4:3 modes; SetResolution changes the current mode.
namespace UnityEngine {
	public static class Screen {
		private static readonly int[,] modes = {
			{ 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 960 }, { 1366, 768 }, { 1440, 1080 }, { 1600, 900 }, { 1600, 1200 }, { 1920, 1080 }
		};

		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;

		public static Resolution[] resolutions {
			get {
				var list = new Resolution[modes.GetLength(0)];
				for (int i = 0; i < list.Length; i++) list[i] = new Resolution { width = modes[i, 0], height = modes[i, 1], refreshRate = 60 };
				return list;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}
}
