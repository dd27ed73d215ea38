/*
 * Scrolls a row of gallery items horizontally under drag input, flings it with decaying inertia on
 * release, and snaps it so one item sits at the starting position. GalleryControlPanel events feed
 * Drag, which sums movement into dragDelta. Update runs ComputeFocus to pick the nearest item and
 * a snap target, and then Move applies the delta. LateUpdate clears the sum while dragging, so
 * each frame carries only its own input. Init must run before enabling so a control panel is
 * wired.
 */
using DG.Tweening;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.ui;
using telvivik.fluffyfall.skins;
using System;
using System.Collections;
using UnityEngine;

namespace telvivik.fluffyfall.gallery {
    /// <summary>
    /// Running mean of the last ten values written to Value: after a Reset, writing (2,0,0) then
    /// (4,0,0) reads (3,0,0).
    /// </summary>
    class AvgVector3 {
        private Vector3 currentValue;
        private int count = 10;
        private System.Collections.Generic.Queue<Vector3> values = new System.Collections.Generic.Queue<Vector3>();

        public Vector3 Value {
            get {
                return currentValue;
            }
            set {
                values.Enqueue (value);
                if(values.Count > count)
                    values.Dequeue ();
                currentValue = Vector3.zero;
                foreach(var v in values) {
                    currentValue += v;
                }
                currentValue /= values.Count;
            }
        }

        public void Reset () {
            currentValue = Vector3.zero;
            values.Clear ();
        }
    }

    public class GalleryDrag : MonoBehaviour {

        [SerializeField, Range (0f, 10f)]
        private float swipeSpeed = 1f;

        [SerializeField, Range (0f, 1f)]
        private float smoothTime = 0.5f;

        [SerializeField, Range (0f, 5f)]
        private float dragFriction = 0.9f;

        [SerializeField, Range (0f, 0.3f)]
        private float dragFloorVelocity;

        [SerializeField, Range (0f, 1f)]
        private float minDistanceToDrag;

        [SerializeField]
        private float galleryOverflow = 1f;

        [SerializeField, Range (0f, 1f)]
        private float overflowPercentTrigger = 0.5f;

        private GalleryControlPanel controlPanel;
        private Vector3 dragSmoothVelocity;
        private Vector3 dragDelta;
        private Vector3 targetPosition;
        private Vector3 centerPosition;
        private bool dragging;
        private Vector3 clampedPosition;

        [SerializeField]
        private GalleryItems items;
        private GalleryItem focusedItem;

        private bool wasInInertia;

        private float galleryWidth;

        public event Action OnMove;
        public event Action<GalleryItem> OnFocusChange;
        public event Action<bool> OnGalleryHitBorder; // bool => isRight
        /// <summary>
        /// Set when a border event fires and cleared only in Init, so OnGalleryHitBorder fires at
        /// most once between Init calls.
        /// </summary>
        private bool borderTriggered;

        private AvgVector3 averageDrag = new AvgVector3 ();

        private void Awake () {
            targetPosition = transform.position;
            centerPosition = transform.position;
        }

        public void Init (GalleryControlPanel controlPanel, float galleryWidth) {
            transform.position = centerPosition;
            targetPosition = transform.position;
            borderTriggered = false;
            this.controlPanel = controlPanel;
            // Stores the negation of the passed width; the overflow clamp and border checks
            // compare x against this stored value.
            this.galleryWidth = - galleryWidth;
            dragSmoothVelocity = dragDelta = Vector3.zero;
            averageDrag.Reset ();
            wasInInertia = false;
        }

        private void OnEnable () {
            // Wiring waits until Init has supplied a control panel; the direct Update refreshes
            // focus and position on the same frame.
            if(controlPanel) {
                WireControls ();
                Update ();
            }
        }

        private void OnDisable () {
            wasInInertia = false;
            dragSmoothVelocity  = dragDelta = Vector3.zero;
            targetPosition = transform.position;
            averageDrag.Reset ();
            UnwireControls ();
        }

        private void WireControls () {
            // Removing first keeps handlers from being attached twice when WireControls runs
            // again, for example after DragTo.
            UnwireControls ();
            controlPanel.OnBeginDragEvent += BeginDrag;
            controlPanel.OnEndDragEvent += EndDrag;
            controlPanel.OnDragEvent += Drag;
            controlPanel.OnTouch += Touch;
        }

        private void UnwireControls () {
            controlPanel.OnBeginDragEvent -= BeginDrag;
            controlPanel.OnEndDragEvent -= EndDrag;
            controlPanel.OnDragEvent -= Drag;
            controlPanel.OnTouch -= Touch;
        }

        #region Drag Handling

        private void BeginDrag () {
            dragging = true;
        }

        private void Touch () {
            StopAllCoroutines ();
            dragDelta = Vector3.zero;
            averageDrag.Reset ();
            wasInInertia  = false;
        }

        public void Drag (Vector2 drag) {
            // Horizontal movement only, with its sign flipped; several events within one frame add
            // up until LateUpdate clears the sum.
            dragDelta += Vector3.left * drag.x * swipeSpeed;
        }

        public void EndDrag () {
            dragging = false;
            // The fling speed is the average per-frame delta over the last ten dragged frames,
            // which smooths out a jerky final frame.
            dragDelta = averageDrag.Value;
            StartCoroutine (InertialCoroutine ());
        }

        private IEnumerator InertialCoroutine () {
            while(dragDelta.magnitude > dragFloorVelocity) {
                wasInInertia = true;
                // With dragFriction 0.9 and a 0.02 s fixed step, the delta keeps 0.982 of itself
                // on each step.
                dragDelta *= Mathf.Clamp01 (1f - dragFriction * Time.fixedDeltaTime);
                targetPosition += dragDelta;

                // Outside the range from 0 to galleryWidth, the same factor raised to the tenth
                // power is applied as well, so the fling dies much faster past the edges.
                if(targetPosition.x < 0f || targetPosition.x > galleryWidth) {
                    dragDelta *= Mathf.Clamp01 (Mathf.Pow (1 - dragFriction * Time.fixedDeltaTime, 10f));
                }

                transform.position = targetPosition;
                yield return new WaitForFixedUpdate ();
            }
        }
        #endregion

        public void DragTo (GalleryItem item, float time, Action callback) {
            UnwireControls ();
            // The target moves the container by the item's offset from the centre point, as
            // snapping does. Controls stay unwired until the tween finishes so that input cannot
            // fight it.
            transform.DOMove (transform.position + centerPosition - item.transform.position, time).OnComplete (() => {
                if(OnMove != null)
                    OnMove ();
                WireControls ();
                if(callback != null)
                    callback ();
            });
        }

        public void PositionTo (GalleryItem item) {
            transform.position = centerPosition - item.transform.localPosition;
            ComputeFocus ();
        }

        public void Update () {
            ComputeFocus ();
            Move ();
        }

        private void Move () {
            if(dragging) {
                // Each frame's delta is applied directly and recorded for the release average, and
                // x stays within galleryOverflow beyond each end.
                targetPosition += dragDelta;
                averageDrag.Value = dragDelta;
                targetPosition.x = Mathf.Clamp (targetPosition.x, -galleryOverflow, galleryWidth + galleryOverflow);
                transform.position = targetPosition;
            }
            else {
                if(targetPosition.x < -galleryOverflow * overflowPercentTrigger && OnGalleryHitBorder != null && !borderTriggered) {
					borderTriggered = true;
                    OnGalleryHitBorder (false);
                }

                if(targetPosition.x > galleryWidth + galleryOverflow * overflowPercentTrigger && OnGalleryHitBorder != null && !borderTriggered) {
					borderTriggered = true;
                    OnGalleryHitBorder (true);
                }

                // Snapping waits until the fling falls below the floor speed, then shifts the
                // container so clampedPosition lands on centerPosition: with the container at x 5,
                // centre 0 and chosen item 2, the target is 3.
                if(dragDelta.magnitude < dragFloorVelocity) {
                    targetPosition = transform.position + centerPosition - clampedPosition;
                    transform.position = Vector3.SmoothDamp (transform.position, targetPosition, ref dragSmoothVelocity, smoothTime);
                }
            }

            if (OnMove != null)
                OnMove ();
        }

        private void ComputeFocus () {
            // Picks the item nearest centerPosition as the focus and default snap target. If it is
            // farther than minDistanceToDrag times the item spacing, or a fling has run, and it
            // lies along dragDelta, the snap target becomes the neighbouring index in the sign of
            // dragDelta.x, clamped to the list ends.
            float minimalDist = float.PositiveInfinity;
            float minimalAdvance = float.PositiveInfinity;
            GalleryItem newFocusItem = null;
            for(int i = 0; i < items.Items.Count; i++) {
                GalleryItem item = items.Items[i];
                float dist = (item.transform.position - centerPosition).magnitude;
                float advanceDist = (item.transform.position - centerPosition + (targetPosition - transform.position)).magnitude;
                float dot = Vector3.Dot (item.transform.position - centerPosition, dragDelta);
                if(dist < minimalDist) {
                    minimalDist = dist;
                    clampedPosition = item.transform.position;
                    if(dist > items.Offset.magnitude * minDistanceToDrag || wasInInertia) {
                        if(dot > 0f) {
                            int index = i + (int)Mathf.Sign (dragDelta.x);
                            index = index < 0 ? 0 : index;
                            index = index > items.Items.Count - 1 ? items.Items.Count - 1 : index;

                            clampedPosition = items.Items[index].transform.position;
                        }
                    }
                    newFocusItem = item;
                }
                if(advanceDist < minimalAdvance)
                    minimalAdvance = advanceDist;
            }

            // The old item is unfocused and the new one focused and announced only when the
            // nearest item has changed.
            if(focusedItem != newFocusItem) {
                if(focusedItem)
                    focusedItem.SetFocus (false);
                if(newFocusItem) {
                    newFocusItem.SetFocus (true);
                    if(OnFocusChange != null)
                        OnFocusChange (newFocusItem);

                    focusedItem = newFocusItem;
                }
            }
        }

        public void LateUpdate () {
            // Clearing after Update has used the delta starts the next frame's sum at zero; after
            // release the delta is kept for the fling.
            if(dragging)
                dragDelta = Vector3.zero;
        }
    }
}
