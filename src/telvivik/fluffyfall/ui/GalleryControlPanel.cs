/*
 * Turns EventSystem pointer callbacks on this UI object into plain C# events for the gallery:
 * press, drag start, drag movement, drag end, release and tap. Each event is raised only when it
 * has subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace telvivik.fluffyfall.ui {
    public class GalleryControlPanel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler {
        public event Action OnBeginDragEvent;
        public event Action<Vector2> OnDragEvent;
        public event Action OnEndDragEvent;
        public event Action OnTouch;
        public event Action OnEndTouch;
        public event Action OnTap;


        [SerializeField] private float tapTime = 0.3f;
        [SerializeField] private float dragSensivity = 1f;

        public void OnBeginDrag (PointerEventData eventData) {
            if(OnBeginDragEvent != null) {
                OnBeginDragEvent ();
            }
        }

        public void OnDrag (PointerEventData eventData) {
            if(OnDragEvent != null) {
                // The delta is measured in screen heights: a 108-pixel move on a 1080-pixel screen
                // with sensitivity 1 gives 0.1, which keeps speed independent of resolution.
                OnDragEvent (eventData.delta * dragSensivity / Screen.height);
            }
        }

        public void OnEndDrag (PointerEventData eventData) {
            if(OnEndDragEvent != null) {
                OnEndDragEvent ();
            }
        }


        public void OnPointerDown (PointerEventData eventData) {
            if(OnTouch != null) {
                OnTouch ();
            }
        }

        public void OnPointerUp (PointerEventData eventData) {
            if(OnEndTouch != null) {
                OnEndTouch ();
            }

            // A tap needs a release without dragging, within tapTime seconds of
            // eventData.clickTime, with a click count of one; OnEndTouch has already fired in
            // either case.
            if(OnTap != null && !eventData.dragging && Time.time - eventData.clickTime < tapTime && eventData.clickCount == 1) {
                OnTap ();
            }
        }
    }
}
