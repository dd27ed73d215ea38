using UnityEngine;

namespace telvivik.fluffyfall.gallery {
    /// <summary>
    /// Scales its object by its distance to the gallery centre, so the focused item is the
    /// biggest.
    /// </summary>
    public class ScaleOnDistance : MonoBehaviour {
        [SerializeField]
        private float farDistance = 10f;
        [SerializeField, Range (0f, 1f)]
        private float farScale = 0.5f;

        private float scale = 1f;

        public void UpdateDistance (float distance) {
            // Full size at the centre down to farScale at farDistance and beyond.
            scale = Mathf.Lerp (1f, farScale, distance / farDistance);
            transform.localScale = Vector3.one * scale;
        }

        public float GetScale () {
            return scale;
        }
    }
}
