// Stand-in for UnityEngine.PolygonCollider2D (Unity can't be had here): its points are tested as their bounding box (oriented and scaled like BoxCollider2D).
namespace UnityEngine {
	public class PolygonCollider2D : Collider2D {
		private Vector2[] m_Points = new Vector2[0];

		public Vector2[] points {
			get => (Vector2[])m_Points.Clone();
			set => m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone();
		}

		internal override Shape2D WorldShape() {
			if (m_Points.Length == 0) return Box(offset, Vector2.zero);
			Vector2 min = m_Points[0], max = m_Points[0];
			foreach (Vector2 p in m_Points) {
				min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
				max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
			}
			return Box(offset + (min + max) * 0.5f, max - min);
		}
	}
}
