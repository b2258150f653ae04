// Stand-in for UnityEngine.Cursor (Unity can't be had here): whether the mouse cursor would be shown.
namespace UnityEngine {
	public static class Cursor {
		public static bool visible { get; set; } = true;
	}
}
