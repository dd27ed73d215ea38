// Stand-in for UnityEngine (engine modules): AnimationCurve and Keyframe, a curve of Hermite segments.
using System;

namespace UnityEngine {
	[Serializable]
	public struct Keyframe {
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) {
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	// Kept as a plain field so JSON data can hold a curve: {"keys": [{"time":0,"value":0,"inTangent":0,"outTangent":0}, ...]}.
	// Outside the keys the curve holds its first or last value.
	[Serializable]
	public class AnimationCurve {
		/// <summary>
		/// This is a public array, so changing an element changes the curve at once, while Unity's
		/// keys property hands back a copy.
		/// </summary>
		public Keyframe[] keys = new Keyframe[0];

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; Sort(); }

		public int length { get { return keys == null ? 0 : keys.Length; } }
		public Keyframe this[int index] { get { return keys[index]; } }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) {
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
		public static AnimationCurve Constant(float timeStart, float timeEnd, float value) {
			return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
		}

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		/// <summary>
		/// A key at a time that is already taken is added as a second key in this stub, while Unity
		/// adds nothing and returns -1.
		/// </summary>
		public int AddKey(Keyframe key) {
			Keyframe[] grown = new Keyframe[length + 1];
			if (length > 0) Array.Copy(keys, grown, length);
			grown[length] = key;
			keys = grown;
			Sort();
			return Array.IndexOf(keys, key);
		}
		void Sort() { Array.Sort(keys, (a, b) => a.time.CompareTo(b.time)); }

		public float Evaluate(float time) {
			int n = length;
			if (n == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			if (time >= keys[n - 1].time) return keys[n - 1].value;
			int i = 1;
			while (keys[i].time < time) i++;
			Keyframe k0 = keys[i - 1], k1 = keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
				+ (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
		}
	}
}
