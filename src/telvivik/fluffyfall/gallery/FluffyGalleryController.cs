using telvivik.fluffyfall.game;
using telvivik.fluffyfall.skins;
using telvivik.fluffyfall.ui;
using UnityEngine;

namespace telvivik.fluffyfall.gallery {
    /// <summary>
    /// A pooled gallery creature: the skin's look, greyed and asleep while not owned, in high
    /// quality while focused, and turned by the finger in preview.
    /// </summary>
    public class FluffyGalleryController : MonoBehaviour {
        [SerializeField]
        private FluffyAppearanceController appearance;
        [SerializeField]
        private FluffyTouchOrbit touchOrbit;

        private GalleryControlPanel controlPanel;

        public void Init () {
            touchOrbit.enabled = false;
        }

        public void Show (Skin skin) {
            gameObject.SetActive (true);
            appearance.SetSkin (skin, true);
            appearance.SetOwned (skin.IsOwned);
            appearance.Show ();
        }

        public void Hide () {
            gameObject.SetActive (false);
        }

        /// <summary>
        /// Fades to the skin's ownership and shine, e.g. after it was bought.
        /// </summary>
        public void UpdateStatus () {
            appearance.SetShiny (appearance.Skin.IsShiny);
            appearance.EnableAura ();
            if(appearance.Skin.IsOwned)
                appearance.FadeOwned ();
            else
                appearance.FadeUnOwned ();
        }

        public void SetFocus (bool focus) {
            if(focus)
                appearance.SetHighQuality ();
            else
                appearance.SetLowQuality ();
        }

        public void EnterPreview (GalleryControlPanel controlPanel) {
            this.controlPanel = controlPanel;
            controlPanel.OnBeginDragEvent += touchOrbit.BeginDrag;
            controlPanel.OnDragEvent += touchOrbit.Drag;
            controlPanel.OnEndDragEvent += touchOrbit.EndDrag;
            controlPanel.OnTouch += touchOrbit.Touch;
            touchOrbit.enabled = true;
        }

        /// <summary>
        /// The finger no longer turns it, and it faces the camera again.
        /// </summary>
        public void ExitPreview () {
            if(controlPanel) {
                controlPanel.OnBeginDragEvent -= touchOrbit.BeginDrag;
                controlPanel.OnDragEvent -= touchOrbit.Drag;
                controlPanel.OnEndDragEvent -= touchOrbit.EndDrag;
                controlPanel.OnTouch -= touchOrbit.Touch;
                controlPanel = null;
            }
            touchOrbit.enabled = false;
            touchOrbit.transform.localRotation = Quaternion.identity;
        }
    }
}
