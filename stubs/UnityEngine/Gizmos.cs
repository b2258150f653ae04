// Stand-in for UnityEngine.Gizmos (Unity can't be had here): editor-only scene drawing; nothing is drawn (OnDrawGizmos is never called outside the editor).
namespace UnityEngine {
	public static class Gizmos {
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
