/*
 * Creates named GameObjects, optionally parented and placed, and attaches components to them; Text
 * and Sprite build on Obj, so every text mesh or sprite gets its own new child object.
 */
using UnityEngine;

// Helpers the scene builders use to lay out GameObjects the way a Unity scene file would.
public static class Make {
	public static GameObject Obj(string name, GameObject parent = null) {
		GameObject go = new GameObject(name);
		if (parent != null) {
			// With false the child keeps its local transform, so later localPosition values are
			// offsets from the parent's origin.
			go.transform.SetParent(parent.transform, false);
		}
		return go;
	}

	public static GameObject Obj(string name, GameObject parent, float x, float y) {
		GameObject go = Obj(name, parent);
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component {
		return go.AddComponent<T>();
	}

	public static tk2dTextMesh Text(string name, GameObject parent, string text = "") {
		tk2dTextMesh mesh = Obj(name, parent).AddComponent<tk2dTextMesh>();
		mesh.text = text;
		return mesh;
	}

	public static tk2dSprite Sprite(string name, GameObject parent, string sprite = null) {
		tk2dSprite s = Obj(name, parent).AddComponent<tk2dSprite>();
		if (sprite != null) {
			s.SetSprite(sprite);
		}
		return s;
	}
}
