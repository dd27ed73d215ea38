// Stand-in for UnityEngine (engine modules): Random, a seedable pseudo-random source.
using System;

namespace UnityEngine {
	public static class Random {
		// The generator behind every call; InitState (or a test setting this) makes runs repeatable.
		public static System.Random Generator = new System.Random();

		public static void InitState(int seed) { Generator = new System.Random(seed); }

		// In [0, 1], both ends included.
		public static float value { get { return (float)(Generator.Next(0, 16777217) / 16777216.0); } }

		// Float range: max included.
		public static float Range(float min, float max) { return min + (max - min) * value; }
		// Int range: max excluded (min when the range is empty).
		public static int Range(int min, int max) {
			if (max <= min) return min;
			return Generator.Next(min, max);
		}

		public static Vector3 onUnitSphere {
			get {
				float z = Range(-1f, 1f), angle = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(Mathf.Max(0f, 1f - z * z));
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}
		public static Vector3 insideUnitSphere { get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); } }
		public static Vector2 insideUnitCircle {
			get {
				float angle = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value);
				return new Vector2(r * Mathf.Cos(angle), r * Mathf.Sin(angle));
			}
		}
		public static Quaternion rotation { get { return Quaternion.AngleAxis(Range(0f, 360f), onUnitSphere); } }
	}
}
