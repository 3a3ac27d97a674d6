// Stand-in for Unity's UnityEngine.Quaternion (math only; no engine).
using System;

namespace UnityEngine {
	public struct Quaternion : IEquatable<Quaternion> {
		public const float kEpsilon = 1e-6f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public float this[int index] {
			get {
				switch (index) {
					case 0: return x;
					case 1: return y;
					case 2: return z;
					case 3: return w;
					default: throw new IndexOutOfRangeException("Invalid Quaternion index!");
				}
			}
			set {
				switch (index) {
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					case 3: w = value; break;
					default: throw new IndexOutOfRangeException("Invalid Quaternion index!");
				}
			}
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Degrees, each in [0, 360); Unity's order: z first, then x, then y.
		public Vector3 eulerAngles {
			get {
				Quaternion q = Normalize(this);
				float m00 = 1f - 2f * (q.y * q.y + q.z * q.z);
				float m10 = 2f * (q.x * q.y + q.z * q.w);
				float m11 = 1f - 2f * (q.x * q.x + q.z * q.z);
				float m02 = 2f * (q.x * q.z + q.y * q.w);
				float m12 = 2f * (q.y * q.z - q.x * q.w);
				float m20 = 2f * (q.x * q.z - q.y * q.w);
				float m22 = 1f - 2f * (q.x * q.x + q.y * q.y);
				double ex, ey, ez;
				if (m12 < 0.99999f && m12 > -0.99999f) {
					ex = Math.Asin(-m12);
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
				} else {
					ex = m12 < 0f ? Math.PI * 0.5 : -Math.PI * 0.5;
					ey = Math.Atan2(-m20, m00);
					ez = 0.0;
				}
				return new Vector3(WrapDegrees(ex), WrapDegrees(ey), WrapDegrees(ez));
			}
			set { this = Euler(value); }
		}

		static float WrapDegrees(double radians) {
			float d = (float)(radians * (180.0 / Math.PI));
			d %= 360f;
			if (d < 0f) {
				d += 360f;
			}
			return d >= 360f ? 0f : d;
		}

		public Quaternion normalized { get { return Normalize(this); } }

		public void Set(float newX, float newY, float newZ, float newW) { x = newX; y = newY; z = newZ; w = newW; }

		public static Quaternion Euler(float x, float y, float z) {
			double hx = x * Mathf.Deg2Rad * 0.5, hy = y * Mathf.Deg2Rad * 0.5, hz = z * Mathf.Deg2Rad * 0.5;
			Quaternion qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
			return qy * qx * qz;
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			float mag = axis.magnitude;
			if (mag < Vector3.kEpsilon) {
				return identity;
			}
			double half = angle * Mathf.Deg2Rad * 0.5;
			Vector3 v = axis * ((float)Math.Sin(half) / mag);
			return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(half));
		}

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
			float mag = forward.magnitude;
			// A zero or near-zero forward gives identity silently here; Unity also returns
			// identity but logs "Look rotation viewing vector is zero".
			if (mag < Vector3.kEpsilon) {
				return identity;
			}
			Vector3 z = forward / mag;
			Vector3 xAxis = Vector3.Cross(upwards, z);
			float xMag = xAxis.magnitude;
			if (xMag < Vector3.kEpsilon) {
				return FromToRotation(Vector3.forward, z);
			}
			xAxis /= xMag;
			Vector3 yAxis = Vector3.Cross(z, xAxis);
			return FromBasis(xAxis.x, yAxis.x, z.x, xAxis.y, yAxis.y, z.y, xAxis.z, yAxis.z, z.z);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) {
			float fromMag = fromDirection.magnitude;
			float toMag = toDirection.magnitude;
			if (fromMag < Vector3.kEpsilon || toMag < Vector3.kEpsilon) {
				return identity;
			}
			Vector3 from = fromDirection / fromMag;
			Vector3 to = toDirection / toMag;
			float e = Vector3.Dot(from, to);
			if (e > 1f - kEpsilon) {
				return identity;
			}
			if (e < -1f + kEpsilon) {
				// Opposite directions: Moller-Hughes reflection pair, as Unity's Matrix3x3f::SetFromToRotation.
				float ax = Math.Abs(from.x), ay = Math.Abs(from.y), az = Math.Abs(from.z);
				Vector3 p = ax < ay ? (ax < az ? Vector3.right : Vector3.forward) : (ay < az ? Vector3.up : Vector3.forward);
				Vector3 u = p - from;
				Vector3 v = p - to;
				float c1 = 2f / Vector3.Dot(u, u);
				float c2 = 2f / Vector3.Dot(v, v);
				float c3 = c1 * c2 * Vector3.Dot(u, v);
				float[,] m = new float[3, 3];
				for (int i = 0; i < 3; i++) {
					for (int j = 0; j < 3; j++) {
						m[i, j] = -c1 * u[i] * u[j] - c2 * v[i] * v[j] + c3 * v[i] * u[j];
					}
					m[i, i] += 1f;
				}
				return FromBasis(m[0, 0], m[0, 1], m[0, 2], m[1, 0], m[1, 1], m[1, 2], m[2, 0], m[2, 1], m[2, 2]);
			}
			Vector3 c = Vector3.Cross(from, to);
			return Normalize(new Quaternion(c.x, c.y, c.z, 1f + e));
		}

		// Rotation matrix (row-major mRC) to quaternion.
		internal static Quaternion FromBasis(float m00, float m01, float m02, float m10, float m11, float m12, float m20, float m21, float m22) {
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f) {
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			} else if (m00 > m11 && m00 > m22) {
				float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			} else if (m11 > m22) {
				float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			} else {
				float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return Normalize(q);
		}

		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		public static float Angle(Quaternion a, Quaternion b) {
			float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
			return dot > 1f - kEpsilon ? 0f : (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
		}

		public static Quaternion Inverse(Quaternion rotation) { return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w); }

		public static Quaternion Normalize(Quaternion q) {
			float mag = (float)Math.Sqrt(Dot(q, q));
			if (mag < Mathf.Epsilon) {
				return identity;
			}
			return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01(t);
			if (Dot(a, b) < 0f) {
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			}
			return Normalize(new Quaternion(a.x + t * (b.x - a.x), a.y + t * (b.y - a.y), a.z + t * (b.z - a.z), a.w + t * (b.w - a.w)));
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return SlerpUnclamped(a, b, Mathf.Clamp01(t)); }

		public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t) {
			float dot = Dot(a, b);
			if (dot < 0f) {
				dot = -dot;
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			}
			if (dot < 0.95f) {
				double angle = Math.Acos(dot);
				float div = (float)(1.0 / Math.Sin(angle));
				float st = (float)Math.Sin(angle * t);
				float sa = (float)Math.Sin(angle * (1f - t));
				return new Quaternion((a.x * sa + b.x * st) * div, (a.y * sa + b.y * st) * div, (a.z * sa + b.z * st) * div, (a.w * sa + b.w * st) * div);
			}
			return Normalize(new Quaternion(a.x + t * (b.x - a.x), a.y + t * (b.y - a.y), a.z + t * (b.z - a.z), a.w + t * (b.w - a.w)));
		}

		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) {
			float angle = Angle(from, to);
			if (angle == 0f) {
				return to;
			}
			return SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / angle));
		}

		public static Quaternion operator *(Quaternion lhs, Quaternion rhs) {
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point) {
			float x2 = rotation.x * 2f, y2 = rotation.y * 2f, z2 = rotation.z * 2f;
			float xx = rotation.x * x2, yy = rotation.y * y2, zz = rotation.z * z2;
			float xy = rotation.x * y2, xz = rotation.x * z2, yz = rotation.y * z2;
			float wx = rotation.w * x2, wy = rotation.w * y2, wz = rotation.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
				(xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
				(xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
		}

		public static bool operator ==(Quaternion lhs, Quaternion rhs) { return Dot(lhs, rhs) > 1f - kEpsilon; }
		public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

		public bool Equals(Quaternion other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w); }
		public override bool Equals(object other) { return other is Quaternion && Equals((Quaternion)other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

		public override string ToString() { return ToString("F1"); }

		public string ToString(string format) {
			return "(" + MathFormat.F(x, format) + ", " + MathFormat.F(y, format) + ", " + MathFormat.F(z, format) + ", " + MathFormat.F(w, format) + ")";
		}
	}
}
