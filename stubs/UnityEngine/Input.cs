// Stand-in for UnityEngine.Input (Unity can't be had here): keyboard state set by the host or a test (SetKey), read per frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class Input {
		private static readonly HashSet<KeyCode> current = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();

		// Stand-in only: press or release a key; GetKeyDown/GetKeyUp see the change during the next frame.
		public static void SetKey(KeyCode key, bool down) {
			if (down) current.Add(key);
			else current.Remove(key);
		}

		public static bool GetKey(KeyCode key) => current.Contains(key);
		public static bool GetKeyDown(KeyCode key) => current.Contains(key) && !previous.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !current.Contains(key) && previous.Contains(key);
		public static bool anyKey => current.Count > 0;
		public static bool anyKeyDown => current.Any(k => !previous.Contains(k));

		internal static void EndFrame() {
			previous.Clear();
			previous.UnionWith(current);
		}

		internal static void Reset() {
			current.Clear();
			previous.Clear();
		}
	}
}
