// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem, PointerEventData, the handler interfaces, and HostPointer (the start program's touch).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

	public abstract class UIBehaviour : MonoBehaviour {
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }
	}

	public class PointerEventData {
		public PointerEventData(EventSystem eventSystem) { }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public bool dragging { get; set; }
		public float clickTime { get; set; }
		public int clickCount { get; set; }
	}

	public struct RaycastResult {
		public GameObject gameObject;
	}

	public class EventSystem : UIBehaviour {
		static EventSystem currentSystem;

		/// <summary>The scene's event system; one is made (and kept across scenes) when no scene has one.</summary>
		public static EventSystem current {
			get {
				if (currentSystem == null) {
					GameObject go = new GameObject("EventSystem");
					currentSystem = go.AddComponent<EventSystem>();
					Object.DontDestroyOnLoad(go);
				}
				return currentSystem;
			}
			set { currentSystem = value; }
		}

		protected override void OnEnable() {
			if (currentSystem == null) currentSystem = this;
		}

		/// <summary>Without geometry, the UI under the pointer is the object the start program's pointer is down on.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) {
			raycastResults.Clear();
			if (HostPointer.Over != null) raycastResults.Add(new RaycastResult { gameObject = HostPointer.Over });
		}
	}

	/// <summary>
	/// Stand-in only: one touch (pointerId 0) driven by the start program, delivering events in the order of
	/// Unity's touch input module: press (down, potential drag), moves (begin drag past 10 px, drag), release
	/// (up, click on the pressed object, end drag, exit). Handlers are looked up from the object to its parents.
	/// </summary>
	public static class HostPointer {
		const float DragThreshold = 10f;
		static PointerEventData data;
		static GameObject over, press, drag, lastPress;
		static bool eligibleForClick;

		/// <summary>The object the pointer is down on, or null.</summary>
		public static GameObject Over { get { return over; } }

		/// <summary>Shown: active, not scaled to nothing, no disabled Canvas above it, and not faded out by CanvasGroups.</summary>
		public static bool IsShown(GameObject go) { return Visible(go, false); }

		/// <summary>Reachable by the pointer: active, not scaled to nothing, no disabled Canvas above it, every CanvasGroup above it blocks raycasts.</summary>
		public static bool IsHittable(GameObject go) { return Visible(go, true); }

		static bool Visible(GameObject go, bool forHit) {
			if (go == null || !go.activeInHierarchy) return false;
			float alpha = 1f;
			for (Transform t = go.transform; t != null; t = t.parent) {
				if (t.localScale.x == 0f || t.localScale.y == 0f) return false;
				Canvas canvas = t.GetComponent<Canvas>();
				if (canvas != null && !canvas.enabled) return false;
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled) {
					alpha *= group.alpha;
					if (forHit && !group.blocksRaycasts) return false;
				}
			}
			return forHit || alpha > 0f;
		}

		/// <summary>Press then release on the object: a Button gets OnPointerClick. False if the object can't be hit.</summary>
		public static bool Click(GameObject target) {
			if (!Press(target)) return false;
			Release();
			return true;
		}

		public static bool Press(GameObject target) { return Press(target, target.transform.position); }

		public static bool Press(GameObject target, Vector2 position) {
			if (over != null) Release();
			if (!IsHittable(target)) return false;
			if (data == null) data = new PointerEventData(EventSystem.current) { pointerId = 0 };
			data.position = position;
			data.pressPosition = position;
			data.delta = Vector2.zero;
			data.dragging = false;
			over = target;
			eligibleForClick = true;
			GameObject pressed = Send<IPointerDownHandler>(Handler<IPointerDownHandler>(target), h => h.OnPointerDown(data));
			if (pressed == null) pressed = Handler<IPointerClickHandler>(target);
			float now = Time.unscaledTime;
			data.clickCount = pressed != null && pressed == lastPress && now - data.clickTime < 0.3f ? data.clickCount + 1 : 1;
			data.clickTime = now;
			press = pressed;
			lastPress = pressed;
			drag = Send<IInitializePotentialDragHandler>(Handler<IDragHandler>(target), h => h.OnInitializePotentialDrag(data));
			return true;
		}

		/// <summary>Moves the held pointer to a screen position (call once a frame for a drag over time).</summary>
		public static void MoveTo(Vector2 position) {
			if (over == null) return;
			data.delta = position - data.position;
			data.position = position;
			if (drag == null) return;
			if (!data.dragging && (position - data.pressPosition).sqrMagnitude >= DragThreshold * DragThreshold) {
				Send<IBeginDragHandler>(drag, h => h.OnBeginDrag(data));
				data.dragging = true;
				if (press != drag) {
					Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
					eligibleForClick = false;
					press = null;
				}
			}
			if (data.dragging) Send<IDragHandler>(drag, h => h.OnDrag(data));
		}

		public static void MoveBy(Vector2 delta) { if (over != null) MoveTo(data.position + delta); }

		public static void Release() {
			if (over == null) return;
			GameObject target = over;
			Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
			GameObject clicked = Handler<IPointerClickHandler>(target);
			if (press != null && press == clicked && eligibleForClick) Send<IPointerClickHandler>(clicked, h => h.OnPointerClick(data));
			if (drag != null && data.dragging) Send<IEndDragHandler>(drag, h => h.OnEndDrag(data));
			data.dragging = false;
			over = press = drag = null;
			for (Transform t = target != null ? target.transform : null; t != null; t = t.parent) {
				Send<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
			}
		}

		static GameObject Handler<T>(GameObject go) where T : class {
			for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) {
				foreach (MonoBehaviour m in t.GetComponents<MonoBehaviour>()) {
					if (m is T && m.enabled && m.gameObject.activeInHierarchy) return t.gameObject;
				}
			}
			return null;
		}

		static GameObject Send<T>(GameObject go, Action<T> call) where T : class {
			if (go == null) return null;
			foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>()) {
				T handler = m as T;
				if (handler == null || !m.enabled || !go.activeInHierarchy) continue;
				try {
					call(handler);
				} catch (Exception e) {
					Debug.LogException(e);
				}
			}
			return go;
		}
	}
}
