// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity can't be had here): a part of a GameObject; Behaviour adds enabled.
using System;

namespace UnityEngine {
	public class Component : Object {
		// Lifecycle state kept by Engine.
		internal bool awoken, enableCalled, started;
		internal long serial;
		internal Engine.TypeInfo info;

		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }

		internal override bool Alive => !destroyed && !(gameObject is null) && !gameObject.destroyed;

		public bool CompareTag(string tag) => gameObject.CompareTag(tag);
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
			gameObject.SendMessage(methodName, value, options);
		public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, null, options);
	}

	public class Behaviour : Component {
		internal bool enabledField = true;

		public bool enabled {
			get => enabledField;
			set {
				if (enabledField == value) return;
				enabledField = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled => enabledField && gameObject.activeInHierarchy;
	}
}
