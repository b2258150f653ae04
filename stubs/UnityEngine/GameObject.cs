// Stand-in for UnityEngine.GameObject and SendMessageOptions (Unity can't be had here): components, activation, tags, Find, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset, dontDestroy, activeSelfField = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			Engine.Register(this);
			transform = new Transform();
			Attach(transform);
		}

		public Transform transform { get; }
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, where setting a tag that is
		/// not defined in the tag manager throws.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is stored as the layer here, while Unity accepts only layers 0 to 31 and logs an
		/// error for others.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf => activeSelfField;
		public bool activeInHierarchy => activeSelfField && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		// Alive, in the scene (not an asset) and active in the hierarchy: receives lifecycle calls and messages.
		internal bool Live => !destroyed && !isAsset && activeInHierarchy;

		public void SetActive(bool value) {
			if (activeSelfField == value) return;
			bool was = Live;
			activeSelfField = value;
			if (was != Live) Engine.Refresh(this);
		}

		public bool CompareTag(string tag) => this.tag == tag;

		public static GameObject Find(string name) {
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.LiveObjects) {
				Transform t = go.transform;
				int i = parts.Length - 1;
				while (i >= 0 && !(t is null) && t.gameObject.name == parts[i]) { t = t.parent; i--; }
				if (i < 0 && (!rooted || t is null)) return go;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			// Only m_Type0 of each RequireComponent attribute is checked and added in this stub,
			// whereas Unity adds every type the attribute names, up to three.
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (!r.m_Type0.IsAbstract && GetComponent(r.m_Type0) is null) AddComponent(r.m_Type0);
			}
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (!Engine.Deferred) Engine.AwakeAndEnable(c);
			return c;
		}

		internal void Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
			Engine.Register(c);
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() {
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}
		public T[] GetComponents<T>() {
			var list = new List<T>();
			foreach (Component c in components) if (c is T t) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) {
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var list = new List<T>();
			CollectInChildren(this, includeInactive, list);
			return list.ToArray();
		}
		private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list) {
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.components) if (c is T t) list.Add(t);
			foreach (Transform child in go.transform.children) CollectInChildren(child.gameObject, includeInactive, list);
		}
		public T GetComponentInParent<T>() {
			for (Transform t = transform; !(t is null); t = t.parent) {
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.components) if (c is T found) return found;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
			SendMessageInternal(methodName, value, options == SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			var all = new List<GameObject>();
			Engine.CollectTree(this, all);
			bool received = false;
			foreach (GameObject go in all) received |= go.Deliver(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			bool received = false;
			for (Transform t = transform; !(t is null); t = t.parent) received |= t.gameObject.Deliver(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Unity's SendMessage: every MonoBehaviour (enabled or not) of this object, if it is active. Used by physics for OnCollision*/OnTrigger*.
		internal void SendMessageInternal(string methodName, object arg, bool requireReceiver) {
			if (!Deliver(methodName, arg) && requireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		private bool Deliver(string methodName, object arg) {
			if (!Live) return false;
			bool received = false;
			foreach (Component c in components.ToArray()) {
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				var m = Engine.FindMessage(c.GetType(), methodName, arg);
				if (m == null) continue;
				received = true;
				Engine.CallMessage(c, m, arg);
			}
			return received;
		}
	}
}
