/*
 * Spins the attached object from drag input. Drag accumulates a target rotation, and while
 * dragging Update smooth-damps a current rotation toward it; the resulting smoothing velocity is
 * what turns the transform each frame. After EndDrag a coroutine decays that velocity so the
 * object coasts, and Touch halts it at once.
 */
using UnityEngine;
using System.Collections;

namespace telvivik.fluffyfall.gallery {
    public class FluffyTouchOrbit : MonoBehaviour {
        [SerializeField, Range (0.1f, 10f)]
        public float rotationSensitivity = 0.5f;
        [SerializeField, Range (0f, 1f)]
        private float manualRotationSmooth = 0.1f;
        [SerializeField, Range (0f, 90f)]
        private float limit = 0.35f;
        [SerializeField, Range(0f, 1f)]
        private float dragInertia;
        private Vector3 currentRotation;
        private Vector3 targetRotation;
        private Vector3 rotationVel;
        private bool dragging;

        private void OnDisable () {
            currentRotation = targetRotation = rotationVel = Vector3.zero;
        }
        
        public void BeginDrag () {
            dragging = true;
        }

        public void Touch () {
            targetRotation = currentRotation;
            rotationVel = Vector3.zero;
            StopAllCoroutines ();
        }

        public void Drag (Vector2 drag) {
            targetRotation += new Vector3 (drag.x, drag.y) * rotationSensitivity;
            // Only the vertical component is clamped to plus or minus limit; horizontal rotation
            // accumulates without bound.
            targetRotation.y = targetRotation.y > limit ? limit : targetRotation.y;
            targetRotation.y = targetRotation.y < -limit ? -limit : targetRotation.y;
        }

        public void EndDrag () {
            dragging = false;
            StartCoroutine (InertialCoroutine ());
        }

        private IEnumerator InertialCoroutine () {
            while (rotationVel.sqrMagnitude > float.Epsilon) {
                // Each fixed step scales the velocity by dragInertia, so at 0.9 it falls to about
                // 0.35 of its start after ten steps, and at 0 the loop ends after one pass.
                rotationVel *= dragInertia;
                targetRotation += rotationVel * Time.fixedDeltaTime;
                // Trick to make only X axis inertial
                rotationVel.y = 0f;

                yield return new WaitForFixedUpdate ();
            }
        }

        private void Update () {
            if(dragging) {
                currentRotation = Vector3.SmoothDamp (currentRotation, targetRotation, ref rotationVel, manualRotationSmooth);
            }

            // Rotation is driven by rotationVel rather than currentRotation: pitch turns about the
            // local right axis and yaw about world up, which keeps the spin axis vertical however
            // far the object is tilted.
            transform.Rotate (-rotationVel.y * Time.deltaTime * Vector3.right, Space.Self);
            transform.Rotate (-rotationVel.x * Time.deltaTime * Vector3.up, Space.World);
        }
    }
}
