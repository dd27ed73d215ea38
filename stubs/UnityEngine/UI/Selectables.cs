// Stand-in for UnityEngine.UI selectables: Selectable, Button (onClick on a pointer click), ScrollRect (drag, inertia, normalized position).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }

		/// <summary>The target graphic as an Image; without one set, the Image on the same object.</summary>
		public Image image {
			get { return (m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Graphic>()) as Image; }
			set { m_TargetGraphic = value; }
		}

		/// <summary>Interactable, and no enabled CanvasGroup on it or above it forbids interaction.</summary>
		public virtual bool IsInteractable() {
			for (Transform t = transform; t != null; t = t.parent) {
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled && !group.interactable) return false;
			}
			return m_Interactable;
		}

		// Unity's selectables take presses for their colour transitions, so a press stops at them.
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler {
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick;

		public ButtonClickedEvent onClick {
			get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); }
			set { m_OnClick = value; }
		}

		/// <summary>A click invokes onClick when the button is active and interactable.</summary>
		public virtual void OnPointerClick(PointerEventData eventData) {
			if (!IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}
	}

	/// <summary>
	/// Horizontal scrolling without layout: the scroll range is the content's width less the view's (sizeDelta).
	/// A drag moves the content with the finger; after it, the velocity carries on and decays (rate 0.135 a second).
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
		[SerializeField] RectTransform m_Content;
		[SerializeField] float m_HorizontalNormalizedPosition;
		Vector2 m_Velocity;
		bool dragging;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public float horizontalNormalizedPosition {
			get { return m_HorizontalNormalizedPosition; }
			set { m_HorizontalNormalizedPosition = Mathf.Clamp01(value); }
		}

		float Range {
			get {
				RectTransform view = transform as RectTransform;
				return m_Content == null || view == null ? 0f : m_Content.sizeDelta.x - view.sizeDelta.x;
			}
		}

		void MoveContent(float dx) {
			if (Range > 0f) horizontalNormalizedPosition -= dx / Range;
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { m_Velocity = Vector2.zero; }
		public virtual void OnBeginDrag(PointerEventData eventData) { dragging = true; }

		public virtual void OnDrag(PointerEventData eventData) {
			MoveContent(eventData.delta.x);
			if (Time.unscaledDeltaTime > 0f) m_Velocity = Vector2.Lerp(m_Velocity, eventData.delta / Time.unscaledDeltaTime, Time.unscaledDeltaTime * 10f);
		}

		public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }

		protected virtual void LateUpdate() {
			float dt = Time.unscaledDeltaTime;
			if (dragging || m_Velocity == Vector2.zero || dt <= 0f) return;
			m_Velocity *= Mathf.Pow(0.135f, dt);
			if (m_Velocity.magnitude < 1f) m_Velocity = Vector2.zero;
			MoveContent(m_Velocity.x * dt);
		}
	}
}
