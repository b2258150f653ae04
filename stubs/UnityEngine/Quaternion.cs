// Stand-in for UnityEngine.Quaternion (Unity can't be had here): rotation math with Unity's Euler order (z, then x, then y) and angles in degrees.
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Quaternion : IEquatable<Quaternion> {
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			Vector3 n = axis.normalized;
			if (n == Vector3.zero) return identity;
			double half = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		public static Quaternion Euler(float x, float y, float z) =>
			AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

		// Inverse of Euler: rotation matrix R = Ry * Rx * Rz, angles wrapped into [0, 360).
		public Vector3 eulerAngles {
			get {
				double n = (double)x * x + (double)y * y + (double)z * z + (double)w * w;
				if (n == 0) return Vector3.zero;
				double s = 2.0 / n;
				double m00 = 1 - s * (y * y + z * z), m02 = s * (x * z + w * y);
				double m10 = s * (x * y + w * z), m11 = 1 - s * (x * x + z * z), m12 = s * (y * z - w * x);
				double m20 = s * (x * z - w * y), m22 = 1 - s * (x * x + y * y);
				double ex = Math.Asin(Math.Clamp(-m12, -1.0, 1.0)), ey, ez;
				if (Math.Abs(m12) < 0.9999999) {
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
				} else {
					ey = Math.Atan2(-m20, m00);
					ez = 0;
				}
				return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
			}
			set { this = Euler(value); }
		}

		static float Wrap(double radians) {
			float a = (float)(radians * (180.0 / Math.PI) % 360.0);
			if (a < 0f) a += 360f;
			return a >= 360f ? 0f : a;
		}

		public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

		public static Quaternion Inverse(Quaternion q) {
			float n = Dot(q, q);
			if (n == 0f) return q;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion r, Vector3 p) {
			float x2 = r.x * 2f, y2 = r.y * 2f, z2 = r.z * 2f;
			float xx = r.x * x2, yy = r.y * y2, zz = r.z * z2;
			float xy = r.x * y2, xz = r.x * z2, yz = r.y * z2;
			float wx = r.w * x2, wy = r.w * y2, wz = r.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * p.x + (xy - wz) * p.y + (xz + wy) * p.z,
				(xy + wz) * p.x + (1f - (xx + zz)) * p.y + (yz - wx) * p.z,
				(xz - wy) * p.x + (yz + wx) * p.y + (1f - (xx + yy)) * p.z);
		}

		public static bool operator ==(Quaternion lhs, Quaternion rhs) => Dot(lhs, rhs) > 0.999999f;
		public static bool operator !=(Quaternion lhs, Quaternion rhs) => !(lhs == rhs);

		public bool Equals(Quaternion o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
		public override bool Equals(object other) => other is Quaternion q && Equals(q);
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
	}
}
