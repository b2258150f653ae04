// Stand-in for UnityEngine.ContactPoint2D (Unity can't be had here): one contact of a Collision2D.
namespace UnityEngine {
	public struct ContactPoint2D {
		internal ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider, Collider2D otherCollider) {
			this.point = point;
			this.normal = normal;
			this.collider = collider;
			this.otherCollider = otherCollider;
		}

		public Vector2 point { get; }
		// Unit vector pointing from the incoming collider towards the receiver (the way the receiver is pushed).
		public Vector2 normal { get; }
		public Collider2D collider { get; }
		public Collider2D otherCollider { get; }
	}
}
