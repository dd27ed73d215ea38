/*
 * Wraps a child Camera and this object's AudioListener, which Enable and Disable switch together,
 * and moves the rig. Awake records the starting pose for ResetPosition, MoveToPosition tweens to a
 * target's position and rotation, and SetPosition jumps there at once.
 */
using DG.Tweening;
using UnityEngine;

namespace telvivik.fluffyfall.ui
{
    public class UICamera : MonoBehaviour
    {
        Camera cam;
        public Camera MainCamera
        {
            get
            {
                return cam;
            }
        }

        Vector3 initialPos;

        Quaternion initialRot;

        void Awake()
        {
            initialPos = transform.position;

            initialRot = transform.rotation;
        }

        // Use this for initialization
        void Start()
        {
            // cam is assigned in Start, so MainCamera returns null, and Enable or Disable cannot
            // reach the camera, until Start has run.
            cam = GetComponentInChildren<Camera>();
        }

        public void Disable()
        {
            cam.enabled = false;
            this.GetComponent<AudioListener>().enabled = false;
        }

        public void ResetPosition()
        {
            transform.position = initialPos;

            transform.rotation = initialRot;
        }

        public void Enable()
        {
            cam.enabled = true;
            this.GetComponent<AudioListener>().enabled = true;
        }

        public void MoveToPosition(Transform t, float time)
        {
            // Position and rotation are two separate tweens of the same duration, and starting a
            // new move does not kill earlier ones.
            this.transform.DOMove(t.position, time);
            this.transform.DORotate(t.rotation.eulerAngles, time);
        }

        public void SetPosition(Transform galleryCamPos, float v)
        {
            this.transform.position = galleryCamPos.position;
            this.transform.rotation = galleryCamPos.rotation;
        }
    }
}
