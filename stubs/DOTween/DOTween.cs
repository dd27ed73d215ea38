// Stand-in for DOTween (DG.Tweening): the DOTween class, the hidden driver that advances tweens each frame, and the DO* shortcuts.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core {
	/// <summary>Lives on a hidden object kept across scenes; its Update advances every running tween.</summary>
	public class DOTweenComponent : MonoBehaviour {
		void Update() {
			foreach (Tween t in DOTween.tweens.ToArray()) {
				if (!t.active || !t.playing) continue;
				if (t.target is UnityEngine.Object o && o == null) {
					t.Kill();
					continue;
				}
				t.Advance(Time.deltaTime);
			}
		}
	}
}

namespace DG.Tweening {
	public static class DOTween {
		internal static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent driver;

		/// <summary>
		/// All three settings are ignored in this stub, unlike DOTween, which applies them; here
		/// the driver object is made only when the first tween is added.
		/// </summary>
		public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

		internal static T Add<T>(T t) where T : Tween {
			if (driver == null) {
				// A driver destroyed with every object (quit, or the engine reset for a new run) ends its tweens.
				if ((object)driver != null) tweens.Clear();
				GameObject go = new GameObject("[DOTween]");
				driver = go.AddComponent<DOTweenComponent>();
				UnityEngine.Object.DontDestroyOnLoad(go);
			}
			tweens.Add(t);
			return t;
		}

		internal static void Call(TweenCallback callback) {
			if (callback == null) return;
			try {
				callback();
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}

		public static Sequence Sequence() { return Add(new Sequence()); }

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
			return Make(null, getter, setter, endValue, duration, (a, b, x) => a + (b - a) * x, (a, b) => a + b);
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) {
			return Make(null, getter, setter, endValue, duration, (a, b, x) => a + (b - a) * x, (a, b) => a + b);
		}

		/// <summary>Kills the running tweens of a target (completing them first if asked); returns how many.</summary>
		public static int Kill(object targetOrId, bool complete = false) {
			int count = 0;
			foreach (Tween t in tweens.ToArray()) {
				if (t.active && Equals(t.target, targetOrId)) {
					t.Kill(complete);
					count++;
				}
			}
			return count;
		}

		/// <summary>Stops every tween, without callbacks.</summary>
		public static void Clear(bool destroy = false) {
			// The destroy argument is ignored in this stub; DOTween also destroys its own driver
			// object when it is true.
			foreach (Tween t in tweens) t.active = false;
			tweens.Clear();
		}

		internal static Tweener Make(object target, float duration, Action startup, Action<float> apply) {
			return Add(new Tweener { target = target, duration = duration, startup = startup, apply = apply });
		}

		/// <summary>A tween of a value from the getter's value (read when it starts) to the end value (or by it, when relative).</summary>
		internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add) {
			T from = default(T), to = endValue;
			Tweener tween = null;
			tween = Make(target, duration, () => {
				from = getter();
				to = tween.relative ? add(from, endValue) : endValue;
			}, x => setter(lerp(from, to, x)));
			return tween;
		}

		internal static Tweener Make(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
			return Make(target, getter, setter, endValue, duration, (a, b, x) => a + (b - a) * x, (a, b) => a + b);
		}

		internal static Tweener Make(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) {
			return Make(target, getter, setter, endValue, duration, (a, b, x) => a + (b - a) * x, (a, b) => a + b);
		}

		internal static Tweener Make(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) {
			return Make(target, getter, setter, endValue, duration,
				(a, b, x) => new Color(a.r + (b.r - a.r) * x, a.g + (b.g - a.g) * x, a.b + (b.b - a.b) * x, a.a + (b.a - a.a) * x),
				(a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));
		}

		/// <summary>A tween moving a value along offsets from its start value, ending back on it (shakes and punches).</summary>
		internal static Tweener MakeOffsets(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Func<Vector3[]> offsets) {
			Vector3 from = Vector3.zero;
			Vector3[] path = null;
			return Make(target, duration, () => {
				from = getter();
				path = offsets();
			}, x => {
				float p = Mathf.Clamp01(x) * (path.Length - 1);
				int i = Math.Min((int)p, path.Length - 2);
				setter(from + path[i] + (path[i + 1] - path[i]) * (p - i));
			});
		}
	}

	public static class ShortcutExtensions {
		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

		/// <summary>
		/// Snapping is ignored by every shortcut in this stub, unlike DOTween, which rounds the
		/// tweened values to whole numbers when it is true.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
			return DOTween.Make(target, () => target.position, v => target.position = v, endValue, duration);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
			return DOTween.Make(target, () => target.position.x, v => { Vector3 p = target.position; p.x = v; target.position = p; }, endValue, duration);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) {
			return DOTween.Make(target, () => target.position.y, v => { Vector3 p = target.position; p.y = v; target.position = p; }, endValue, duration);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
			return DOTween.Make(target, () => target.localPosition.x, v => { Vector3 p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, duration);
		}

		/// <summary>Euler angles, each axis turning the short way round.</summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
			// The rotate mode argument is ignored, so each axis always turns the short way.
			return DOTween.Make(target, () => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v.x, v.y, v.z), endValue, duration,
				(a, b, x) => new Vector3(a.x + Turn(a.x, b.x) * x, a.y + Turn(a.y, b.y) * x, a.z + Turn(a.z, b.z) * x), (a, b) => a + b);
		}

		static float Turn(float from, float to) {
			float d = (to - from) % 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return d;
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
			return DOTween.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration) {
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleX(this Transform target, float endValue, float duration) {
			return DOTween.Make(target, () => target.localScale.x, v => { Vector3 s = target.localScale; s.x = v; target.localScale = s; }, endValue, duration);
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration) {
			return DOTween.Make(target, () => target.localScale.y, v => { Vector3 s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration);
		}

		/// <summary>The scale swings out by punch and back, vibrato times a second, the swings fading out.</summary>
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) {
			int n = Math.Max(2, (int)(vibrato * duration) + 1);
			return DOTween.MakeOffsets(target, () => target.localScale, v => target.localScale = v, duration, () => {
				Vector3[] path = new Vector3[n + 1];
				for (int i = 1; i < n; i++) path[i] = punch * ((1f - (float)i / n) * (i % 2 == 1 ? 1f : -elasticity));
				return path;
			}).SetEase(Ease.Linear);
		}

		/// <summary>The local position jumps to random offsets within strength, vibrato times a second, ending where it began.</summary>
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true) {
			// Randomness is ignored in this stub, so each offset is drawn on its own, while
			// DOTween uses it to limit how far the shake direction turns between steps.
			int n = Math.Max(2, (int)(vibrato * duration));
			return DOTween.MakeOffsets(target, () => target.localPosition, v => target.localPosition = v, duration, () => {
				Vector3[] path = new Vector3[n + 1];
				for (int i = 1; i < n; i++) {
					float k = fadeOut ? 1f - (float)i / n : 1f;
					path[i] = new Vector3(strength.x * UnityEngine.Random.Range(-1f, 1f), strength.y * UnityEngine.Random.Range(-1f, 1f), strength.z * UnityEngine.Random.Range(-1f, 1f)) * k;
				}
				return path;
			}).SetEase(Ease.Linear);
		}

		public static Tweener DOFieldOfView(this Camera target, float endValue, float duration) {
			return DOTween.Make(target, () => target.fieldOfView, v => target.fieldOfView = v, endValue, duration);
		}

		public static Tweener DOColor(this Material target, Color endValue, string property, float duration) {
			return DOTween.Make(target, () => target.GetColor(property), v => target.SetColor(property, v), endValue, duration);
		}
	}

	public static class DOTweenModuleUI {
		public static Tweener DOColor(this Graphic target, Color endValue, float duration) {
			return DOTween.Make(target, () => target.color, v => target.color = v, endValue, duration);
		}

		public static Tweener DOFillAmount(this Image target, float endValue, float duration) {
			return DOTween.Make(target, () => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration);
		}
	}
}
