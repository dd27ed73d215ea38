using DG.Tweening;
using telvivik.fluffyfall.skins;
using System;
using UnityEngine;

namespace telvivik.fluffyfall.gallery {
    /// <summary>
    /// The 3D creature of a gallery item. A shown item takes a creature from the pool only while
    /// it is within displayDistance of the centre, and gives it back when it goes further or is
    /// hidden, so the pool's buffer only needs to cover the items around the focus.
    /// </summary>
    public class ItemDisplay : MonoBehaviour {
        [SerializeField]
        private float displayDistance = 10f;
        [SerializeField, Range (0f, 1f)]
        private float animationTime = 0.2f;

        private GalleryFluffiesPool pool;
        private Skin skin;
        private bool shown;
        private bool focused;

        public FluffyGalleryController Fluffy { get; private set; }
        public bool IsDisplayed { get { return Fluffy != null; } }

        public void Init (GalleryFluffiesPool pool, Skin skin) {
            this.pool = pool;
            this.skin = skin;
        }

        public void Show () {
            shown = true;
            Display ();
        }

        public void AnimateShow () {
            shown = true;
            Display ();
            if(IsDisplayed) {
                Fluffy.transform.localScale = Vector3.zero;
                Fluffy.transform.DOScale (1f, animationTime);
            }
        }

        public void Hide () {
            shown = false;
            Release ();
        }

        public void AnimateHide (Action onDone) {
            shown = false;
            if(!IsDisplayed) {
                onDone ();
                return;
            }
            Fluffy.transform.DOScale (0f, animationTime).OnComplete (() => {
                // Shown again meanwhile: the creature stays.
                if(!shown)
                    Release ();
                onDone ();
            });
        }

        public void UpdateDistance (float distance) {
            if(shown && distance <= displayDistance)
                Display ();
            else if(distance > displayDistance)
                Release ();
        }

        /// <summary>
        /// Shows the skin's current state again, after a buy or a shine.
        /// </summary>
        public void UpdateSkin () {
            if(IsDisplayed)
                Fluffy.UpdateStatus ();
        }

        public void SetFocus (bool focus) {
            focused = focus;
            if(IsDisplayed)
                Fluffy.SetFocus (focus);
        }

        private void Display () {
            if(IsDisplayed)
                return;
            // Null once every pooled creature is out; the item then stays empty.
            Fluffy = pool.GetFluffy ();
            if(!IsDisplayed)
                return;
            Fluffy.transform.SetParent (transform, false);
            Fluffy.transform.localPosition = Vector3.zero;
            Fluffy.transform.localRotation = Quaternion.identity;
            Fluffy.transform.localScale = Vector3.one;
            Fluffy.Show (skin);
            Fluffy.SetFocus (focused);
        }

        private void Release () {
            if(!IsDisplayed)
                return;
            Fluffy.transform.DOKill ();
            Fluffy.Hide ();
            pool.ReleaseFluffy (Fluffy);
            Fluffy = null;
        }
    }
}
