// Stand-in for Unity's UnityEngine.Random (math only; no engine). Xorshift128 as Unity's, seeded from the clock at start, as Unity seeds it differently on each start (UNITY_RANDOM_SEED fixes the seed, so runs repeat).
using System;

namespace UnityEngine {
	public static class Random {
		static int s_Seed;
		static uint s_X, s_Y, s_Z, s_W;

		static Random() {
			int fixedSeed;
			seed = int.TryParse(Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED"), out fixedSeed) ? fixedSeed : (int)DateTime.UtcNow.Ticks;
		}

		public static int seed {
			get { return s_Seed; }
			set {
				s_Seed = value;
				s_X = (uint)value;
				s_Y = s_X * 1812433253u + 1u;
				s_Z = s_Y * 1812433253u + 1u;
				s_W = s_Z * 1812433253u + 1u;
			}
		}

		static uint NextUInt() {
			uint t = s_X ^ (s_X << 11);
			s_X = s_Y;
			s_Y = s_Z;
			s_Z = s_W;
			s_W = (s_W ^ (s_W >> 19)) ^ (t ^ (t >> 8));
			return s_W;
		}

		// [0, 1], both ends included.
		static float NextFloat() { return (NextUInt() & 0x007FFFFFu) * (1f / 8388607f); }

		public static float value { get { return NextFloat(); } }

		// min and max both included.
		public static float Range(float min, float max) {
			float t = NextFloat();
			return min * t + (1f - t) * max;
		}

		// min included, max excluded; if max < min the result is in (max, min]; min when they are equal.
		public static int Range(int min, int max) {
			if (min < max) {
				return (int)(min + (long)(NextUInt() % (uint)(max - min)));
			}
			if (min > max) {
				return (int)(min - (long)(NextUInt() % (uint)(min - max)));
			}
			return min;
		}

		public static Vector3 onUnitSphere {
			get {
				float z = NextFloat() * 2f - 1f;
				float a = NextFloat() * 2f * Mathf.PI;
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
			}
		}

		public static Vector3 insideUnitSphere {
			get {
				Vector3 v = onUnitSphere;
				return v * (float)Math.Pow(NextFloat(), 1.0 / 3.0);
			}
		}

		public static Vector2 insideUnitCircle {
			get {
				float a = NextFloat() * 2f * Mathf.PI;
				Vector2 v = new Vector2(Mathf.Cos(a), Mathf.Sin(a));
				return v * (float)Math.Sqrt(NextFloat());
			}
		}
	}
}
