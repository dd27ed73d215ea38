// Stand-in for DOTween (DG.Tweening): Tween, Tweener, Sequence, eases and the tween settings.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core {
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening {
	public delegate void TweenCallback();

	/// <summary>
	/// This stub has only these ten eases, while DOTween has many more, such as the full Sine,
	/// Cubic, Quart, Expo and Bounce families.
	/// </summary>
	public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InOutSine, InCubic, InBack, OutBack, InOutBack, OutElastic }
	public enum LoopType { Restart, Yoyo, Incremental }
	/// <summary>
	/// Only Fast exists in this stub; DOTween also has FastBeyond360, WorldAxisAdd and
	/// LocalAxisAdd.
	/// </summary>
	public enum RotateMode { Fast }
	public enum LogBehaviour { Default, Verbose, ErrorsOnly }

	/// <summary>
	/// A tween runs on the time given to it after its delay: start values are read when it first runs,
	/// every loop is eased, and OnComplete is called once when the last loop ends.
	/// </summary>
	public abstract class Tween {
		internal object target;
		internal float duration, delay, elapsed;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool relative, playing = true, started, complete, active = true;
		internal Sequence sequence;
		internal TweenCallback onComplete;
		internal Action startup;
		internal Action<float> apply;

		/// <summary>Length of all loops, without the delay (infinite for endless loops).</summary>
		internal float Span { get { return loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1); } }

		public float Duration(bool includeLoops = true) { return includeLoops ? Span : duration; }

		/// <summary>Sets the tween at time t (seconds since its delay ended).</summary>
		internal void Goto(float t) {
			if (!started) {
				started = true;
				startup();
			}
			int total = loops < 0 ? int.MaxValue : Math.Max(loops, 1);
			bool done = t >= Span;
			int loop = done ? total - 1 : (int)(t / duration);
			float pos = done ? duration : t - loop * duration;
			if (loopType == LoopType.Yoyo && loop % 2 == 1) pos = duration - pos;
			float x = duration > 0f ? Evaluate(ease, pos / duration) : 1f;
			apply(loopType == LoopType.Incremental ? loop + x : x);
			if (done && !complete) {
				complete = true;
				DOTween.Call(onComplete);
			}
		}

		/// <summary>One frame: the delay first, then the tween's own time. Ends (killed) once complete.</summary>
		internal void Advance(float dt) {
			if (delay > 0f) {
				delay -= dt;
				if (delay > 0f) return;
				dt = -delay;
				delay = 0f;
			}
			elapsed += dt;
			try {
				Goto(elapsed);
			} catch (Exception e) {
				Debug.LogWarning("DOTween: tween stopped after an error: " + e);
				Kill();
				return;
			}
			if (complete) Kill();
		}

		internal void Kill(bool complete = false) {
			if (!active) return;
			if (complete && !this.complete && sequence == null && !float.IsInfinity(Span)) Goto(Span);
			active = false;
			DOTween.tweens.Remove(this);
		}

		static float Evaluate(Ease ease, float x) {
			const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;
			switch (ease) {
				case Ease.Linear: return x;
				case Ease.InQuad: return x * x;
				case Ease.InOutQuad: return x < 0.5f ? 2f * x * x : 1f - (2f - 2f * x) * (2f - 2f * x) / 2f;
				case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * x) - 1f) / 2f;
				case Ease.InCubic: return x * x * x;
				case Ease.InBack: return c3 * x * x * x - c1 * x * x;
				case Ease.OutBack: return 1f + c3 * (x - 1f) * (x - 1f) * (x - 1f) + c1 * (x - 1f) * (x - 1f);
				case Ease.InOutBack:
					return x < 0.5f
						? 2f * x * 2f * x * ((c2 + 1f) * 2f * x - c2) / 2f
						: ((2f * x - 2f) * (2f * x - 2f) * ((c2 + 1f) * (2f * x - 2f) + c2) + 2f) / 2f;
				case Ease.OutElastic:
					return x <= 0f || x >= 1f ? x : Mathf.Pow(2f, -10f * x) * Mathf.Sin((10f * x - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
				default: return 1f - (1f - x) * (1f - x);
			}
		}
	}

	public class Tweener : Tween {
		internal Tweener() { }
	}

	/// <summary>Tweens, intervals and callbacks on one timeline; nested tweens read their start values when reached.</summary>
	public sealed class Sequence : Tween {
		struct Item {
			public float at;
			public Tween tween;
			public TweenCallback callback;
		}

		readonly List<Item> items = new List<Item>();
		float lastInsert, lastTime = -1f;

		internal Sequence() {
			ease = Ease.Linear;
			startup = () => { };
			apply = Step;
		}

		void Step(float x) {
			float t = x * duration;
			if (t < lastTime && loopType != LoopType.Yoyo) lastTime = -1f;
			foreach (Item item in items.ToArray()) {
				if (item.tween != null) {
					float local = t - item.at - item.tween.delay;
					if (local >= 0f || item.tween.started) item.tween.Goto(Mathf.Clamp(local, 0f, item.tween.Span));
				} else if (lastTime < item.at && item.at <= t) {
					DOTween.Call(item.callback);
				}
			}
			lastTime = t;
		}

		Sequence Add(float at, Tween tween, TweenCallback callback) {
			if (tween != null) {
				DOTween.tweens.Remove(tween);
				tween.sequence = this;
				duration = Math.Max(duration, at + tween.delay + tween.Span);
			}
			items.Add(new Item { at = at, tween = tween, callback = callback });
			lastInsert = at;
			return this;
		}

		public Sequence Append(Tween t) { return Add(duration, t, null); }
		public Sequence Join(Tween t) { return Add(lastInsert, t, null); }
		public Sequence Insert(float atPosition, Tween t) { return Add(atPosition, t, null); }
		public Sequence AppendCallback(TweenCallback callback) { return Add(duration, null, callback); }

		public Sequence AppendInterval(float interval) {
			lastInsert = duration;
			duration += interval;
			return this;
		}
	}

	public static class TweenSettingsExtensions {
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween {
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}
	}

	public static class TweenExtensions {
		public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
	}
}
