// Stand-in for UnityEngine.Object (Unity can't be had here): Unity-style null (destroyed objects == null), Destroy, Instantiate (deep copy), Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		private string objectName;

		public string name {
			get { return this is Component c ? c.gameObject.name : objectName; }
			set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
		}

		internal virtual bool Alive => !destroyed;

		public static bool operator ==(Object x, Object y) {
			bool xNull = x is null || !x.Alive, yNull = y is null || !y.Alive;
			return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object o) => !(o is null) && o.Alive;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive;
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj, float t = 0f) => Engine.QueueDestroy(obj, t);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		/// <summary>
		/// Any game object, including a child, is marked here, unlike Unity, where
		/// DontDestroyOnLoad works only on root game objects or their components and warns
		/// otherwise.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!(go is null)) go.dontDestroy = true;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.LiveComponents<T>().ToArray();
		public static Object FindObjectOfType(Type type) {
			foreach (GameObject go in Engine.LiveObjects) {
				if (type.IsInstanceOfType(go)) return go;
				foreach (Component c in go.components) if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public static Object Instantiate(Object original) => Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation);

		// Deep copy of the hierarchy; serialized fields copied, references inside the copied hierarchy remapped.
		private static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source is null) {
				// This is a shallow copy, so arrays, lists and class-typed fields stay shared with
				// the original, unlike Unity, which copies serialized data into separate values.
				Object copy = (Object)original.MemberwiseClone();
				copy.destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			Engine.deferDepth++;
			try {
				root = CopyTree(source, map);
				foreach (KeyValuePair<Object, Object> pair in map) {
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
				}
				root.name = source.name + "(Clone)";
				root.transform.localPosition = position ?? source.transform.position;
				root.transform.localRotation = rotation ?? source.transform.rotation;
			} finally {
				Engine.deferDepth--;
			}
			if (!Engine.Deferred) Engine.Refresh(root);
			return original is Component ? map[original] : root;
		}

		private static GameObject CopyTree(GameObject s, Dictionary<Object, Object> map) {
			var g = new GameObject(s.name) { tag = s.tag, layer = s.layer };
			g.activeSelfField = s.activeSelf;
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localRotation = s.transform.localRotation;
			g.transform.localScale = s.transform.localScale;
			foreach (Component c in s.components) {
				if (c is Transform) continue;
				var d = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)d).enabledField = b.enabledField;
				g.Attach(d);
				map[c] = d;
			}
			foreach (Transform child in s.transform.children) CopyTree(child.gameObject, map).transform.AttachRaw(g.transform);
			return g;
		}

		private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth) {
			foreach (FieldInfo f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		private static object CopyValue(object v, Dictionary<Object, Object> map, int depth) {
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (depth > 10) return null;
			if (v is Array a) {
				Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (v is IList list && v.GetType().IsGenericType) {
				var r = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list) r.Add(CopyValue(e, map, depth + 1));
				return r;
			}
			object copy;
			try { copy = Activator.CreateInstance(v.GetType(), true); } catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(v.GetType()); }
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		// Unity's serialization rules for script types (public or [SerializeField]); stand-in engine types copy all their state.
		private static List<FieldInfo> SerializedFields(Type type) {
			if (fieldCache.TryGetValue(type, out List<FieldInfo> list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) {
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType) || !Serializable(f.FieldType)) continue;
					if (engineType || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) list.Add(f);
				}
			}
			fieldCache[type] = list;
			return list;
		}

		private static bool Serializable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			if (t.Assembly == typeof(object).Assembly || t.IsAbstract || t.IsInterface) return false;
			return t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
		}
	}
}
