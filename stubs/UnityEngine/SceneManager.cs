// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity can't be had here): queues a scene load for the end of the frame.
namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static void LoadScene(string sceneName) => Engine.QueueLoad(sceneName, null);
		public static AsyncOperation LoadSceneAsync(string sceneName) {
			var op = new AsyncOperation();
			Engine.QueueLoad(sceneName, op);
			return op;
		}
	}
}
