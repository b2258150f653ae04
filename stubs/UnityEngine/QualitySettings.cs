// Stand-in for UnityEngine.QualitySettings (Unity can't be had here): only the vertical sync setting.
namespace UnityEngine {
	public static class QualitySettings {
		public static int vSyncCount { get; set; } = 1;
	}
}
