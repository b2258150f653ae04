// Stand-in for UnityEngine.Collider2D (Unity can't be had here): base of the 2D shapes Physics2D tests for overlap each fixed step.
using System;

namespace UnityEngine {
	public abstract class Collider2D : Behaviour {
		private bool m_IsTrigger;
		private Vector2 m_Offset;
		[NonSerialized] internal readonly int physicsId = Physics2D.NextId();

		public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
		public Vector2 offset { get => m_Offset; set => m_Offset = value; }
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

		// The shape in world space: a circle or an oriented box, scaled by the Transform's lossy scale.
		internal abstract Shape2D WorldShape();

		internal Shape2D Box(Vector2 localCentre, Vector2 size) {
			Transform t = transform;
			Vector3 s = t.lossyScale;
			Vector2 ax = t.rotation * Vector3.right;
			ax = ax.sqrMagnitude > 0f ? ax.normalized : Vector2.right;
			return new Shape2D {
				centre = t.TransformPoint(localCentre),
				axisX = ax,
				axisY = new Vector2(-ax.y, ax.x),
				halfX = Math.Abs(size.x * s.x) * 0.5f,
				halfY = Math.Abs(size.y * s.y) * 0.5f
			};
		}
	}

	// A circle (centre, radius) or an oriented box (centre, unit axes, half extents).
	internal struct Shape2D {
		public bool circle;
		public Vector2 centre, axisX, axisY;
		public float radius, halfX, halfY;

		public Vector2 ClosestPoint(Vector2 p) {
			Vector2 d = p - centre;
			if (circle) {
				float m = d.magnitude;
				return m <= radius ? p : centre + d * (radius / m);
			}
			float x = Mathf.Clamp(Vector2.Dot(d, axisX), -halfX, halfX), y = Mathf.Clamp(Vector2.Dot(d, axisY), -halfY, halfY);
			return centre + axisX * x + axisY * y;
		}

		// Half the shape's extent along a unit axis.
		public float Reach(Vector2 axis) =>
			circle ? radius : halfX * Math.Abs(Vector2.Dot(axisX, axis)) + halfY * Math.Abs(Vector2.Dot(axisY, axis));
	}
}
