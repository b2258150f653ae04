// Stand-in for UnityEngine.CircleCollider2D (Unity can't be had here): a circle of radius × the larger of the lossy x/y scales, at offset.
using System;

namespace UnityEngine {
	public class CircleCollider2D : Collider2D {
		private float m_Radius = 0.5f;

		public float radius { get => m_Radius; set => m_Radius = Math.Max(value, 0f); }

		internal override Shape2D WorldShape() {
			Transform t = transform;
			Vector3 s = t.lossyScale;
			return new Shape2D {
				circle = true,
				centre = t.TransformPoint(offset),
				radius = m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y))
			};
		}
	}
}
