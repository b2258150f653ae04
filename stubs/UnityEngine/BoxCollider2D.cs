// Stand-in for UnityEngine.BoxCollider2D (Unity can't be had here): a box of size at offset, oriented by the Transform's rotation and scaled by its lossy scale.
namespace UnityEngine {
	public class BoxCollider2D : Collider2D {
		private Vector2 m_Size = Vector2.one;

		public Vector2 size { get => m_Size; set => m_Size = value; }

		internal override Shape2D WorldShape() => Box(offset, m_Size);
	}
}
