/*
 * Keeps a camera rig hovering a fixed height above a target. It follows a smoothed copy of the
 * target's position, scales horizontal movement by an amplitude, and tilts the child camera toward
 * a point between its own ground projection and the target. In edit mode it snaps straight into
 * position every frame. ShakeCam sets a flag that LateUpdate turns into random horizontal jitter
 * of the child camera for shakingTime seconds. The canShake flag keeps a shake from being
 * re-triggered while one is running. The rig also exposes field-of-view tweens through DOTween.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace telvivik.fluffyfall.game {

    [ExecuteInEditMode]
    public class CameraFollow : MonoBehaviour {

        [SerializeField]
        private Transform target;

        private Vector3 smoothTarget;
        private Camera gameCam;
        private Transform pivotCam;
        private Vector3 lastTargetPos;
        private Vector3 targetVel;

        [Range(0f, 40f)]
        [SerializeField]
        private float distance = 10.0f;


        [SerializeField]
        private float smoothTime;

        [Header("Rotation Effect")]
        [Range(0f, 1f)]
        [SerializeField]
        private float rotationDistance = 0.5f;



        [SerializeField]
        private float amplitude = 1.0f;

        [Space]
        [Header("Shaking management")]
        [SerializeField]
        [Range(0f, 2f)]
        private float shakingTime = 0.5f;
        [SerializeField]
        [Range(0f, 2f)]
        private float shakeIntensity = 1.0f;
        private bool canShake = true;
        private Vector3 cameraTargetPos;


        public Camera Camera { get { return gameCam; } }


        private void Awake() {
            gameCam = GetComponentInChildren<Camera>();
            pivotCam = gameCam.transform;
            // The starting field of view must be captured before ResetPosition runs, because
            // ResetPosition restores it.
            initialFov = gameCam.fieldOfView;
            ResetPosition();
        }

        public void Disable() {
            gameCam.enabled = false;
        }

        public void Enable() {
            gameCam.enabled = true;
        }

        public void ResetPosition() {
            // DOTween.Clear kills every active tween, including a running FovTo tween, before the
            // field of view is reset.
            DOTween.Clear();
            if (Application.isPlaying) {
                gameCam.fieldOfView = initialFov;
            }
            // This places the rig straight above the target, distance units along +Y.
            transform.position = target.position + distance * Vector3.up;
            lastTargetPos = target.position;
            smoothTarget = target.position;
            // cameraTargetPos is the unshaken rig position. LateUpdate adds a movement delta to it
            // each frame.
            cameraTargetPos = transform.position;
        }

        private void LateUpdate() {
            if (!Application.isPlaying) {
                ResetPosition();
            } else {
                // Add a tiny drag to the target's position. It begins gaining velocity, then
                // slowly "catches up" as it reaches its intended destination.
                smoothTarget = Vector3.SmoothDamp(smoothTarget, target.transform.position,
                                                  ref targetVel, smoothTime);

                // Register the target's most recent delta in position.
                var targetMoveDelta = smoothTarget - lastTargetPos;

                // Each frame's delta is measured from the previous smoothed position, not from the
                // raw target position.
                lastTargetPos = smoothTarget;

                // Scale it by the amplitude, enhancing the drag.
                targetMoveDelta = new Vector3() {
                    x = targetMoveDelta.x * amplitude,
                    y = targetMoveDelta.y,
                    z = targetMoveDelta.z * amplitude
                };

                // Add that delta to our camera's position, allowing it to "catch up" to the
                // target's position and create a drag effect.
                cameraTargetPos += targetMoveDelta;
                transform.position = cameraTargetPos;

                // Handle physical camera shakes.
                if (camShaking) {
                    // A single stop coroutine is started per shake. It clears camShaking after
                    // shakingTime and then allows the next shake.
                    if (canShake) {
                        StartCoroutine(shakeStopCoroutine());
                        canShake = false;
                    }

                    // Two separate samples supply X and Z. Each lies between -shakeIntensity and
                    // +shakeIntensity, and the offset is applied to the child camera, not the rig.
                    Vector3 newPos = new Vector3(Random.insideUnitSphere.x * shakeIntensity, 0,
                                              Random.insideUnitSphere.z * shakeIntensity);
                    pivotCam.transform.localPosition = newPos;
                }
                else {
                    pivotCam.transform.localPosition = Vector3.zero;
                }

                // Finally, rotate our camera to look at the target.
                Vector3 targetPosition = Vector3.ProjectOnPlane(pivotCam.transform.position, Vector3.up) *
                                     rotationDistance + Vector3.up * smoothTarget.y;

                // World forward serves as the up hint because the camera looks mostly along -Y.
                pivotCam.transform.LookAt(targetPosition, Vector3.forward);
            }
        }

        private void OnDrawGizmos() {
            Gizmos.DrawSphere(smoothTarget, 1);
        }

        #region Effects
        private float initialFov;
        private bool camShaking = false;

        public void FovTo(float value, float time) {
            var cam = gameCam;
            // This tweens the field of view with DOTween. A later ResetPosition clears the tween
            // and restores the initial value.
            cam.DOFieldOfView(value, time);
        }


        private IEnumerator shakeStopCoroutine() {
            yield return new WaitForSeconds(shakingTime);
            camShaking = false;
            canShake = true;
        }

        /// <summary>
        /// A shake requested while another shake is still running is ignored.
        /// </summary>
        public void ShakeCam() {
            if (canShake) {
                camShaking = true;
            }
        }
        #endregion

    }
}
