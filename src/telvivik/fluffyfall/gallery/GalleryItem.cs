/*
 * Drives one gallery slot: it holds a skin, hands it to an ItemDisplay, and each frame while
 * enabled reports its distance from a fixed centre to the display and to a ScaleOnDistance. Show
 * and Hide toggle the component, so the per-frame updates run only for shown items. Preview and
 * focus calls are passed on to the display.
 */
using telvivik.fluffyfall.skins;
using telvivik.fluffyfall.ui;
using UnityEngine;

namespace telvivik.fluffyfall.gallery {
    public class GalleryItem : MonoBehaviour {
        public Skin Skin { get; internal set; }

        [SerializeField]
        private ScaleOnDistance scaleOnDistance;

        [SerializeField]
        private ItemDisplay itemDisplay;

        private Vector3 galleryCenter;

        private void Awake () {
            // Captured once, so the centre stays put when the parent later moves, and distances
            // grow as items scroll away.
            galleryCenter = transform.parent.position;
        }

        public void Init (GalleryFluffiesPool pool, Skin skin) {
            Skin = skin;
            itemDisplay.Init (pool, skin);
        }

        public void Show (bool display) {
            enabled = true;
            if(display)
                itemDisplay.Show ();
            // Runs an update at once so that the distance-based scale is correct before the next
            // frame.
            Update ();
        }

        public void AnimateShow () {
            enabled = true;
            itemDisplay.AnimateShow ();
        }

        public void PrepareDestroy () {
            itemDisplay.Hide ();
        }

        public void Hide () {
            enabled = false;
            itemDisplay.Hide ();
        }

        public void AnimateHide () {
            itemDisplay.AnimateHide (() => {
                // The component is disabled only after the hide animation completes, so scaling
                // keeps tracking during it.
                enabled = false;
            });
        }

        public float GetScale () {
            return scaleOnDistance.GetScale ();
        }

        private void OnEnable () {
			Update ();	
        }

        private void OnDisable () {

        }

        private void Update () {
            float distanceTo = (transform.position - galleryCenter).magnitude;
            itemDisplay.UpdateDistance (distanceTo);
            scaleOnDistance.UpdateDistance (distanceTo);
        }

        public void EnterPreview (GalleryControlPanel controlPanel) {
            if(itemDisplay.Fluffy != null)
                itemDisplay.Fluffy.EnterPreview (controlPanel);
        }

        public void ExitPreview () {
            if(itemDisplay.Fluffy != null)
                itemDisplay.Fluffy.ExitPreview ();
        }

        public void OnDrawGizmos () {
            if(itemDisplay.IsDisplayed)
                Gizmos.color = Color.green;
            else
                Gizmos.color = Color.red;
            Gizmos.DrawSphere (transform.position, 0.3f);
        }

        public void UpdateSkinStatus () {
            itemDisplay.UpdateSkin ();
        }

        public void SetFocus (bool focus) {
            itemDisplay.SetFocus (focus);
        }
    }
}
