// Stand-in for UnityEngine.Rigidbody2D (Unity can't be had here): a plain body that Physics2D.Simulate integrates each fixed step (force, drag, velocity) and writes to its Transform; no gravity, no collision response.
using System;

namespace UnityEngine {
	public class Rigidbody2D : Component {
		private float m_Mass = 1f;
		private float m_LinearDrag;
		private float m_AngularDrag = 0.05f;
		private bool m_IsKinematic;
		[NonSerialized] private Vector2 m_Velocity;
		[NonSerialized] private float m_AngularVelocity;
		[NonSerialized] private Vector2 m_Force, m_Impulse;
		// The body's own pose; re-read from the Transform whenever a script moved the Transform since the body last wrote it.
		[NonSerialized] private bool synced;
		[NonSerialized] private Vector2 m_Position;
		[NonSerialized] private float m_Rotation;
		[NonSerialized] private Vector3 writtenPosition;
		[NonSerialized] private Quaternion writtenRotation;

		public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
		public float angularVelocity { get => m_AngularVelocity; set => m_AngularVelocity = value; }
		public float mass { get => m_Mass; set => m_Mass = Math.Max(value, 0.0001f); }
		public float drag { get => m_LinearDrag; set => m_LinearDrag = Math.Max(value, 0f); }
		public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = Math.Max(value, 0f); }
		public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }

		public Vector2 position {
			get { Sync(); return m_Position; }
			set { Sync(); m_Position = value; WritePosition(); }
		}

		// Degrees, not wrapped: reads back exactly what was set.
		public float rotation {
			get { Sync(); return m_Rotation; }
			set { Sync(); m_Rotation = value; WriteRotation(); }
		}

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) {
			if (mode == ForceMode2D.Impulse) m_Impulse += force;
			else m_Force += force;
		}

		private void Sync() {
			Transform t = transform;
			Vector3 p = t.position;
			Quaternion r = t.rotation;
			if (!synced || !p.Equals(writtenPosition)) m_Position = p;
			if (!synced || !r.Equals(writtenRotation)) m_Rotation = r.eulerAngles.z;
			writtenPosition = p;
			writtenRotation = r;
			synced = true;
		}

		private void WritePosition() {
			Transform t = transform;
			t.position = new Vector3(m_Position.x, m_Position.y, t.position.z);
			writtenPosition = t.position;
			writtenRotation = t.rotation;
		}

		private void WriteRotation() {
			Transform t = transform;
			t.rotation = Quaternion.Euler(0f, 0f, m_Rotation);
			writtenPosition = t.position;
			writtenRotation = t.rotation;
		}

		// One fixed step: v += F/m·dt + J/m, damping v *= 1/(1+drag·dt), then move. Kinematic bodies only move by their velocity.
		internal void Integrate(float dt) {
			if (!m_IsKinematic) {
				m_Velocity += m_Force * (dt / m_Mass) + m_Impulse * (1f / m_Mass);
				m_Velocity *= 1f / (1f + m_LinearDrag * dt);
				m_AngularVelocity *= 1f / (1f + m_AngularDrag * dt);
			}
			m_Force = m_Impulse = Vector2.zero;
			if (m_Velocity.x == 0f && m_Velocity.y == 0f && m_AngularVelocity == 0f) return;
			Sync();
			if (m_Velocity.x != 0f || m_Velocity.y != 0f) {
				m_Position += m_Velocity * dt;
				WritePosition();
			}
			if (m_AngularVelocity != 0f) {
				m_Rotation += m_AngularVelocity * dt;
				WriteRotation();
			}
		}
	}
}
