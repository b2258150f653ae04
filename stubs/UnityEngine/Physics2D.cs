// Stand-in for UnityEngine.Physics2D (Unity can't be had here): layer/pair ignore rules and the fixed-step simulation that moves bodies and sends OnCollision*2D/OnTrigger*2D.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Physics2D {
		private static readonly uint[] ignoredLayers = new uint[32];
		private static readonly Dictionary<long, (Collider2D, Collider2D)> ignoredPairs = new Dictionary<long, (Collider2D, Collider2D)>();
		private static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();
		private static int lastId;

		private sealed class Contact {
			public Collider2D a, b;
			public GameObject goA, goB;
			public Rigidbody2D bodyA, bodyB;
			public bool trigger;
			public Vector2 normal, point; // normal: from b towards a
		}

		private struct Entry {
			public Collider2D collider;
			public Shape2D shape;
			public Rigidbody2D body;
			public int layer;
		}

		internal static int NextId() => ++lastId;

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) throw new ArgumentOutOfRangeException("layer1", "Layer numbers must be between 0 and 31");
			if (ignore) {
				ignoredLayers[layer1] |= 1u << layer2;
				ignoredLayers[layer2] |= 1u << layer1;
			} else {
				ignoredLayers[layer1] &= ~(1u << layer2);
				ignoredLayers[layer2] &= ~(1u << layer1);
			}
		}

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true) {
			if (collider1 == null || collider2 == null) {
				Debug.LogError("Physics2D.IgnoreCollision: a collider is null");
				return;
			}
			long key = Key(collider1, collider2);
			if (ignore) ignoredPairs[key] = (collider1, collider2);
			else ignoredPairs.Remove(key);
		}

		private static long Key(Collider2D a, Collider2D b) {
			int x = Math.Min(a.physicsId, b.physicsId), y = Math.Max(a.physicsId, b.physicsId);
			return ((long)x << 32) | (uint)y;
		}

		// Called by Engine after FixedUpdate each fixed step.
		internal static void Simulate(float dt) {
			foreach (Rigidbody2D body in Engine.LiveComponents<Rigidbody2D>()) body.Integrate(dt);

			var entries = new List<Entry>();
			foreach (Collider2D c in Engine.LiveComponents<Collider2D>()) {
				if (!c.enabled) continue;
				entries.Add(new Entry { collider = c, shape = c.WorldShape(), body = c.attachedRigidbody, layer = c.gameObject.layer });
			}

			var current = new Dictionary<long, Contact>();
			var order = new List<Contact>();
			for (int i = 0; i < entries.Count; i++) {
				Entry a = entries[i];
				for (int j = i + 1; j < entries.Count; j++) {
					Entry b = entries[j];
					// Kinematic bodies are not told apart here, so two kinematic bodies, or a
					// kinematic and a static collider, still get OnCollision messages; Unity only
					// sends those with useFullKinematicContacts set.
					if (a.body is null && b.body is null) continue;
					if (ReferenceEquals(a.body, b.body)) continue;
					if ((ignoredLayers[a.layer] & (1u << b.layer)) != 0) continue;
					long key = Key(a.collider, b.collider);
					if (ignoredPairs.ContainsKey(key)) continue;
					// Overlapping colliders only produce messages here: bodies are never pushed
					// apart, unlike Unity, which resolves collisions between non-trigger
					// colliders.
					if (!Overlap(a.shape, b.shape, out Vector2 normal)) continue;
					// Each contact carries one point, halfway between the two closest points;
					// Unity can report two points for one contact.
					Vector2 pa = a.shape.ClosestPoint(b.shape.centre), pb = b.shape.ClosestPoint(a.shape.centre);
					var contact = new Contact {
						a = a.collider, b = b.collider, goA = a.collider.gameObject, goB = b.collider.gameObject,
						bodyA = a.body, bodyB = b.body, trigger = a.collider.isTrigger || b.collider.isTrigger,
						normal = normal, point = (pa + pb) * 0.5f
					};
					current[key] = contact;
					order.Add(contact);
				}
			}

			var events = new List<(Contact, string)>();
			foreach (Contact c in order) {
				long key = Key(c.a, c.b);
				if (contacts.TryGetValue(key, out Contact old)) {
					if (old.trigger == c.trigger) {
						events.Add((c, "Stay"));
						continue;
					}
					events.Add((old, "Exit"));
				}
				events.Add((c, "Enter"));
			}
			foreach (KeyValuePair<long, Contact> old in contacts) {
				if (!current.ContainsKey(old.Key)) events.Add((old.Value, "Exit"));
			}
			contacts = current;
			PruneIgnoredPairs();

			foreach ((Contact c, string phase) in events) {
				string message = (c.trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
				Send(c, message, c.trigger ? (object)c.b : Collision(c, true, phase), true);
				Send(c, message, c.trigger ? (object)c.a : Collision(c, false, phase), false);
			}
		}

		// What side A (toA) or side B is told about the other.
		private static Collision2D Collision(Contact c, bool toA, string phase) {
			Collider2D self = toA ? c.a : c.b, other = toA ? c.b : c.a;
			ContactPoint2D[] points = phase == "Exit" ? new ContactPoint2D[0]
				: new[] { new ContactPoint2D(c.point, toA ? c.normal : -c.normal, other, self) };
			return new Collision2D(other, self, toA ? c.bodyB : c.bodyA, points);
		}

		// To the receiver collider's object and, when different, its body's object (as Unity does).
		private static void Send(Contact c, string message, object arg, bool toA) {
			GameObject go = toA ? c.goA : c.goB;
			Rigidbody2D body = toA ? c.bodyA : c.bodyB;
			if (go != null) go.SendMessageInternal(message, arg, false);
			if (body != null && !ReferenceEquals(body.gameObject, go)) body.gameObject.SendMessageInternal(message, arg, false);
		}

		private static void PruneIgnoredPairs() {
			if (ignoredPairs.Count == 0) return;
			var dead = new List<long>();
			foreach (KeyValuePair<long, (Collider2D, Collider2D)> p in ignoredPairs) if (p.Value.Item1 == null || p.Value.Item2 == null) dead.Add(p.Key);
			foreach (long k in dead) ignoredPairs.Remove(k);
		}

		// Overlap test; normal is the unit direction that pushes a out of b.
		private static bool Overlap(Shape2D a, Shape2D b, out Vector2 normal) {
			normal = Vector2.zero;
			Vector2 d = a.centre - b.centre;
			if (a.circle && b.circle) {
				float r = a.radius + b.radius;
				if (d.sqrMagnitude >= r * r) return false;
				normal = Direction(d);
				return true;
			}
			if (a.circle || b.circle) {
				Shape2D circle = a.circle ? a : b, box = a.circle ? b : a;
				Vector2 closest = box.ClosestPoint(circle.centre), away = circle.centre - closest;
				if (away.sqrMagnitude >= circle.radius * circle.radius) return false;
				if (away.sqrMagnitude > 1e-12f) {
					normal = away.normalized;
				} else {
					// Centre inside the box: push out through the nearest face.
					Vector2 local = circle.centre - box.centre;
					float x = Vector2.Dot(local, box.axisX), y = Vector2.Dot(local, box.axisY);
					normal = box.halfX - Math.Abs(x) < box.halfY - Math.Abs(y) ? box.axisX * (x < 0f ? -1f : 1f) : box.axisY * (y < 0f ? -1f : 1f);
				}
				if (!a.circle) normal = -normal;
				return true;
			}
			float best = float.MaxValue;
			foreach (Vector2 axis in new[] { a.axisX, a.axisY, b.axisX, b.axisY }) {
				float dist = Vector2.Dot(d, axis), overlap = a.Reach(axis) + b.Reach(axis) - Math.Abs(dist);
				if (overlap <= 0f) return false;
				if (overlap < best) {
					best = overlap;
					normal = dist < 0f ? -axis : axis;
				}
			}
			return true;
		}

		private static Vector2 Direction(Vector2 d) => d.sqrMagnitude > 1e-12f ? d.normalized : Vector2.up;
	}
}
