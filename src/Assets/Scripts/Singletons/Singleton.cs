using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	private static T instance;

	// The live instance: the cached one, else one found in the loaded objects, else a new persistent GameObject named after T.
	public static T Instance {
		get {
			// A destroyed instance compares equal to null under Unity's ==, so it is looked up or
			// made again.
			if (instance == null) {
				instance = FindObjectOfType<T>();
				if (instance == null) {
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					instance = go.AddComponent<T>();
				}
			}
			return instance;
		}
	}
}
