/*
 * A floating on-screen joystick that also recognises taps, long presses and swipes from one
 * captured pointer. A press claims touchId, records its time and position as the centre, and
 * starts a long-press coroutine. Dragging shows the bound circle and finger and stores the clamped
 * offset. Releasing resets the visuals and the claim, then either fires a tap or checks for a
 * swipe. Update decays the offset once no drag is active, optionally smooths it, and broadcasts it
 * every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace quarefen.virtualinput {

    public class VirtualJoystickUI : Graphic, IPointerDownHandler, IDragHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler {

        [Header("Drag Parameters")]
        [Range(0.0f, 200.0f)]
        [SerializeField]
        float radius = 50.0f;

        [SerializeField]
        [Range(0.0f, 0.5f)]
        float smoothTime = 0.01f;

        [SerializeField]
        [Range(0.0f, 1.0f)]
        float gravity = 1.0f;

        [Header("Long Press Parameters")]
        [SerializeField]
        [Range(0.0f, 1.0f)]
        float longPressThreshold = 0.4f;

        [Header("SwipeParameters")]
        [SerializeField]
        [Range(0.0f, 1.0f)]
        float swipeMaxTime = 0.3f;

        [SerializeField]
        [Range(0.0f, 300.0f)]
        float swipeMinDistance = 100.0f;

        [Header("UI")]
        [SerializeField]
        GameObject finger, boundCircle;

        [SerializeField]
        Image longPressFeedback;

        [SerializeField]
        bool smooth;

        Vector2 center;
        Vector2 joystickPosition;

        Vector2 joystickVel;
        Vector2 joystickSmoothedPosition;

        int touchId = -1;
        float ScaledRadius => radius * transform.lossyScale.x;

        /// <summary>
        /// The offset is clamped to ScaledRadius, so this has length at most 1; an offset of 25
        /// with radius 50 at scale 1 gives 0.5.
        /// </summary>
        public Vector2 Value { get => joystickPosition / ScaledRadius; }
        public Vector2 SmoothedValue { get => joystickSmoothedPosition / ScaledRadius; }

        public event Action<Vector2> JoystickUpdate;
        public event Action OnTap;
        public event Action<float> OnLongPressPrepare, OnLongPressProgress;
        public event Action OnLongPressCanceled, OnLongPress, OnLongPressReleased;
        public event Action<Vector2> OnSwipe;


        /// <summary>
        /// Set by OnBeginDrag and cleared by ResetJoystick. While it is true the offset does not
        /// decay, and it ends the long-press coroutine if the threshold has not been reached.
        /// </summary>
        bool dragging;
        /// <summary>
        /// in real time
        /// </summary>
        float pointerDownTime;
        /// <summary>
        /// Makes OnLongPress fire once per press and makes release report OnLongPressReleased
        /// instead of a cancel.
        /// </summary>
        bool wasLongPressTriggered;

        protected override void Awake() {
            base.Awake();

            RectTransform boundCircleRect = boundCircle.GetComponent<RectTransform>();
            boundCircleRect.sizeDelta = new Vector2 { x = radius * 2, y = radius * 2 };

            boundCircle.SetActive(false);
            finger.SetActive(false);

            OnLongPressPrepare += LongPressFeedbackPrepare;
            OnLongPress += LongPressFeedbackPerformed;
            OnLongPressCanceled += LongPressFeedbackReset;
            OnLongPressReleased += LongPressFeedbackReset;
        }


        #region Input Down

        public void OnPointerDown(PointerEventData eventData) {

            Kilogger.Debug("VIRTUAL JOYSTICK :: ON POINTER DOWN : " + touchId + "/" + eventData.pointerId);

            if (touchId == -1) {
                touchId = eventData.pointerId;
            }


            if (eventData.pointerId != touchId)
                return;


            pointerDownTime = Time.unscaledTime;
            longPressCoroutine = StartCoroutine(LongPressCoroutine());

            longPressFeedback.transform.position = eventData.position;

            center = eventData.position;

        }


        Coroutine longPressCoroutine = null;
        /// <summary>
        /// Before the threshold it reports the held fraction each frame, e.g. 0.1 s of 0.4 s gives
        /// 0.25, and gives up if a drag started. Past the threshold it keeps running, even while
        /// dragging, until a release stops it.
        /// </summary>
        IEnumerator LongPressCoroutine() {

            wasLongPressTriggered = false;

            while (true) {

                var pressTime = (Time.unscaledTime - pointerDownTime);

                if (pressTime > longPressThreshold) { ///invoke longpress

                    if (!wasLongPressTriggered) {
                        wasLongPressTriggered = true;

                        OnLongPress?.Invoke();
                    }

                }
                else {

                    if (dragging) {
                        break;
                    }

                    OnLongPressPrepare?.Invoke(pressTime / longPressThreshold);
                }

                OnLongPressProgress?.Invoke(pressTime);
                yield return null;
            }

            // Reached only through the drag break, so this reports a cancel and clears the stored
            // handle.
            ReleaseLongPress();
        }

        /// <summary>
        /// Returns true only if the long press had fired. The null check makes a later call, such
        /// as pointer up after a drag cancelled it, return false and do nothing.
        /// </summary>
        bool ReleaseLongPress() {///when pointerup is invoked

            if (longPressCoroutine == null) { //already released
                return false;
            }

            StopCoroutine(longPressCoroutine);
            longPressCoroutine = null;

            if (wasLongPressTriggered) {
                OnLongPressReleased?.Invoke();
                wasLongPressTriggered = false;
                return true;
            }
            OnLongPressCanceled?.Invoke();
            return false;
        }
        #endregion


        #region Input Up
        public void OnPointerUp(PointerEventData eventData) {
            Debug.Log("POINTER UP");

            ///wrong touch id
            if (eventData.pointerId != touchId) {
                return;
            }

            bool longPressed = ReleaseLongPress();

            // A release after a drag is reset by OnEndDrag instead, and a tap is suppressed when
            // the press became a long press.
            if (!eventData.dragging) {

                if (!longPressed)
                    OnTap?.Invoke();
                ResetJoystick();
            }

        }
        #endregion

        #region Input Drag

        public void OnBeginDrag(PointerEventData eventData) {

            ///wrong touch id
            if (eventData.pointerId != touchId) {
                return;
            }

            dragging = true;
            boundCircle.SetActive(true);
            finger.SetActive(true);
            boundCircle.transform.position = center;
        }

        public void OnDrag(PointerEventData eventData) {

            ///drag event sometimes passes after ending, so this is a guard for that.
            if (eventData.pointerId != touchId) {
                return;
            }

            Vector2 dragPos = eventData.position;

            // With centre (100,100), pointer (180,160), radius 50 and scale 1, the offset (80,60)
            // of length 100 clamps to (40,30), and the finger is drawn at (140,130).
            joystickPosition = Vector3.ClampMagnitude(eventData.position - center, ScaledRadius);
            dragPos = center + joystickPosition;

            finger.transform.position = dragPos;

        }

        public void OnEndDrag(PointerEventData eventData) {

            Debug.Log("VIRTUAL JOYSTICK :: ON END DRAG : " + touchId + " / " + eventData.pointerId);
            if (eventData.pointerId != touchId) {
                return;
            }

            // The offset is left in place so Update can decay it now that dragging is false.
            ResetJoystick();
            HandleSwipe(eventData);
        }

        void HandleSwipe(PointerEventData eventData) {

            Debug.Log("VIRTUAL JOYSTICK :: SWIPE TIME " + (Time.unscaledTime - pointerDownTime));

            ///exceeded allowed time
            if (Time.unscaledTime - pointerDownTime > swipeMaxTime)
                return;

            // Measured from the event's press position, and only the direction is passed on: a
            // 150-pixel move right within 0.3 s raises (1,0).
            var displacement = eventData.position - eventData.pressPosition;

            Debug.Log("VIRTUAL JOYSTICK :: SWIPE VECTOR " + displacement.magnitude);
            ///did not meet the minimum displacement
            if (displacement.magnitude < swipeMinDistance)
                return;

            OnSwipe?.Invoke(displacement.normalized);
        }

        void ResetJoystick() {
            touchId = -1;
            boundCircle.SetActive(false);
            finger.SetActive(false);
            dragging = false;
        }
        #endregion

        public void Update() {

            //when not touching, gradually decrease joystick force
            if (!dragging) {
                joystickPosition *= 1 - gravity * Time.deltaTime;
            }


            if (smooth) {
                ///I think this should be in fixed update
                joystickSmoothedPosition = Vector2.SmoothDamp(
                                                joystickSmoothedPosition,
                                                joystickPosition,
                                                ref joystickVel,
                                                smoothTime,
                                                Mathf.Infinity,
                                                Time.deltaTime);
            }
            if (JoystickUpdate != null)
                JoystickUpdate.Invoke(smooth ? joystickSmoothedPosition / ScaledRadius : joystickPosition / ScaledRadius);

        }

        void LongPressFeedbackPerformed() {
            longPressFeedback.fillAmount = 1.0f;
        }
        void LongPressFeedbackReset() {
            longPressFeedback.fillAmount = 0.0f;
        }
        void LongPressFeedbackPrepare(float progress) {
            longPressFeedback.fillAmount = progress;
        }
    }
}
