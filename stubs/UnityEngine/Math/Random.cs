// Stand-in for the Unity engine: Random, one shared seedable generator (System.Random inside).
using System;

namespace UnityEngine {
	public static class Random {
		static System.Random s_Rng = new System.Random(Environment.TickCount);

		public static void InitState(int seed) {
			s_Rng = new System.Random(seed);
		}

		/// <summary>A number in [0, 1].</summary>
		public static float value { get { return (float)s_Rng.NextDouble(); } }

		/// <summary>A number between min and max (either may be the larger).</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>An integer in [min, max); min when max &lt;= min.</summary>
		public static int Range(int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }
	}
}
