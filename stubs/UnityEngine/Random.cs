// Stand-in for UnityEngine.Random (Unity can't be had here): Unity's Random API backed by System.Random.
using System;

namespace UnityEngine {
	public static class Random {
		static System.Random rng = new System.Random();

		public static void InitState(int seed) { rng = new System.Random(seed); }

		// Inclusive of 0 and 1, like Unity.
		public static float value => rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

		public static float Range(float min, float max) => min + (max - min) * value;

		// max is exclusive; min == max gives min; min > max gives a value in (max, min].
		public static int Range(int min, int max) {
			if (min < max) return rng.Next(min, max);
			if (min == max) return min;
			return rng.Next(max + 1, min + 1);
		}
	}
}
