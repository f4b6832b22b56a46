// Stand-in for the Unity engine: Random, one shared seedable generator (System.Random inside).
using System;

namespace UnityEngine {
	public static class Random {
		static int s_Seed = Environment.TickCount;
		static System.Random s_Rng = new System.Random(s_Seed);

		/// <summary>The last seed given; setting it restarts the sequence.</summary>
		public static int seed { get { return s_Seed; } set { InitState(value); } }

		public static void InitState(int seed) {
			s_Seed = seed;
			s_Rng = new System.Random(seed);
		}

		/// <summary>A number in [0, 1].</summary>
		public static float value { get { return (float)s_Rng.NextDouble(); } }

		/// <summary>A number between min and max (either may be the larger).</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>An integer in [min, max); min when max &lt;= min.</summary>
		public static int Range(int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }

		public static Vector3 insideUnitSphere {
			get {
				while (true) {
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}

		/// <summary>A uniformly distributed rotation.</summary>
		public static Quaternion rotation {
			get {
				float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
				float a = (float)Math.Sqrt(1f - u1), b = (float)Math.Sqrt(u1);
				return new Quaternion(a * (float)Math.Sin(u2), a * (float)Math.Cos(u2), b * (float)Math.Sin(u3), b * (float)Math.Cos(u3));
			}
		}
	}
}
