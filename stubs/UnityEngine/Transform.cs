// Stand-in for UnityEngine.Transform (Unity can't be had here): hierarchy (parent, ordered children, Find by name or path) and local/world position, rotation, scale.
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentField;

		internal Transform() { }

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get => parentField; set => SetParent(value, true); }

		public void SetParent(Transform p, bool worldPositionStays = true) {
			if (ReferenceEquals(p, parentField)) return;
			for (Transform t = p; !(t is null); t = t.parentField) {
				if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make " + name + " a child of itself or its descendant"); return; }
			}
			bool wasLive = gameObject.Live;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			AttachRaw(p);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = p is null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (wasLive != gameObject.Live) Engine.Refresh(gameObject);
		}

		// Re-parents without keeping the world pose and without lifecycle calls (instantiation, destruction).
		internal void AttachRaw(Transform p) {
			parentField?.children.Remove(this);
			parentField = p;
			p?.children.Add(this);
		}

		public int childCount => children.Count;
		/// <summary>
		/// An index out of range throws the List's ArgumentOutOfRangeException here; Unity throws a
		/// UnityException for it.
		/// </summary>
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// A root transform always gives 0 in this stub; in Unity, a root transform gives its place
		/// among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() => parentField is null ? 0 : parentField.children.IndexOf(this);

		public Transform Find(string name) => Find(this, name.Split('/'), 0);
		public Transform FindChild(string name) => Find(name);
		private static Transform Find(Transform t, string[] parts, int i) {
			if (i == parts.Length) return t;
			if (parts[i].Length == 0) return Find(t, parts, i + 1);
			foreach (Transform child in t.children) {
				if (child.gameObject.name != parts[i]) continue;
				Transform found = Find(child, parts, i + 1);
				if (!(found is null)) return found;
			}
			return null;
		}

		public Vector3 position {
			get => parentField is null ? localPosition : parentField.TransformPoint(localPosition);
			set => localPosition = parentField is null ? value : parentField.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => parentField is null ? localRotation : parentField.rotation * localRotation;
			set => localRotation = parentField is null ? value : Quaternion.Inverse(parentField.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentField is null ? localScale : Vector3.Scale(parentField.lossyScale, localScale);

		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentField is null ? local : parentField.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 q = Quaternion.Inverse(localRotation) * ((parentField is null ? p : parentField.InverseTransformPoint(p)) - localPosition);
			return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
		}

		public void Translate(Vector3 translation) => position += rotation * translation;
		public void Rotate(Vector3 eulerAngles) => localRotation = localRotation * Quaternion.Euler(eulerAngles);
		public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

		private static float Div(float a, float b) => b == 0f ? 0f : a / b;
	}
}
