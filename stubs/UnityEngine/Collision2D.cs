// Stand-in for UnityEngine.Collision2D (Unity can't be had here): what OnCollisionEnter2D/Stay/Exit receive about the other side.
namespace UnityEngine {
	public class Collision2D {
		internal Collision2D(Collider2D collider, Collider2D otherCollider, Rigidbody2D rigidbody, ContactPoint2D[] contacts) {
			this.collider = collider;
			this.otherCollider = otherCollider;
			this.rigidbody = rigidbody;
			this.contacts = contacts;
		}

		// The incoming (other) collider and body; otherCollider is the receiver's own collider.
		public Collider2D collider { get; }
		public Collider2D otherCollider { get; }
		public Rigidbody2D rigidbody { get; }
		// As in Unity: the incoming body's object when it has one, else the incoming collider's.
		public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
		public Transform transform => gameObject.transform;
		// Empty on Exit.
		public ContactPoint2D[] contacts { get; }
	}
}
