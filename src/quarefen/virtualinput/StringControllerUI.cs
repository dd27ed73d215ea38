/*
 * Moves a UI dot after one captured pointer, keeping it within a circle around its starting
 * position, and raises drag events with that offset scaled to length at most 1. The first pointer
 * to press claims touchId, and other pointers are ignored until the claim is freed. A drag ending
 * or a non-drag release frees it and snaps the dot back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace quarefen.virtualinput {
    public class StringControllerUI : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler {
        [SerializeField] RectTransform dot;
        [SerializeField] float radius;

        Vector2 originalDotPos;
        /// <summary>
        /// -1 means no pointer is captured.
        /// </summary>
        int touchId = -1;
        void Start() {
            originalDotPos = dot.position;
        }


        public event Action<Vector2> BeginDragEvent, DragEvent, EndDragEvent;

        public void OnPointerDown(PointerEventData eventData) {
            if (touchId == -1) {
                touchId = eventData.pointerId;
            }

            ///ignore other input
            if (touchId != eventData.pointerId)
                return;

            var input = CorrectInput(eventData.position);
            dot.position = originalDotPos + input;
        }

        public void OnBeginDrag(PointerEventData eventData) {
            ///ignore other input
            if (touchId != eventData.pointerId)
                return;

            var input = CorrectInput(eventData.position);
            dot.position = originalDotPos + input;

            ///invoke delegate
            BeginDragEvent?.Invoke(NormalizedInput(input));
        }

        public void OnDrag(PointerEventData eventData) {
            ///ignore other input
            if (touchId != eventData.pointerId)
                return;

            var input = CorrectInput(eventData.position);
            dot.position = originalDotPos + input;

            ///invoke delegate
            DragEvent?.Invoke(NormalizedInput(input));
        }

        public void OnEndDrag(PointerEventData eventData) {
            ///ignore other input
            if (touchId != eventData.pointerId)
                return;

            var input = CorrectInput(eventData.position);

            ///invoke delegate
            EndDragEvent?.Invoke(NormalizedInput(input));

            touchId = -1;
            dot.position = originalDotPos;
        }

        public void OnPointerUp(PointerEventData eventData) {
            if (touchId != eventData.pointerId) {
                return;
            }

            ///ignore if in dragging operation
            if (eventData.dragging)
                return;

            touchId = -1;
            dot.position = originalDotPos;
        }


        Vector2 CorrectInput(Vector2 input) {
            input -= originalDotPos; //normalize
            // The limit scales radius by the x scale. With radius 100 and scale 0.5, a pointer 80
            // to the right clamps to 50, which NormalizedInput turns into 1.
            return Vector2.ClampMagnitude(input, radius * transform.lossyScale.x);
        }

        Vector2 NormalizedInput(Vector2 input) {
            // Divides by the same limit CorrectInput clamps to, so a clamped offset has length at
            // most 1.
            return input / (radius * transform.lossyScale.x);
        }
    }
}
