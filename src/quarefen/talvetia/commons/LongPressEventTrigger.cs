/*
 * Raises three events for a UI press: one when the pointer goes down, one once the press has been
 * held longer than durationThreshold seconds, and one when the pointer is released or leaves the
 * element. Update polls the press start time every frame, so the long-press event fires from
 * Update and not from a pointer callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace quarefen.talvetia.commons
{
    public class LongPressEventTrigger : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {

        bool isPointerDown;
        /// <summary>
        /// Set on the frame the long press fires, so it fires at most once per press; the next
        /// pointer down clears it.
        /// </summary>
        bool longPressTriggered;
        float timePressStarted;

        [Range(0.0f, 5.0f)]
        public float durationThreshold = 2.0f;

        public UnityEvent onPressStarted = new UnityEvent();
        public UnityEvent onLongPress = new UnityEvent();
        public UnityEvent onPressStopped = new UnityEvent();

        private void Update()
        {
            if (isPointerDown && !longPressTriggered)
            {
                if (Time.time - timePressStarted > durationThreshold)
                {
                    longPressTriggered = true;
                    onLongPress.Invoke();
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            timePressStarted = Time.time;
            isPointerDown = true;
            longPressTriggered = false;

            onPressStarted.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            isPointerDown = false;

            onPressStopped.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isPointerDown = false;
            onPressStopped.Invoke();
        }
    }
}
