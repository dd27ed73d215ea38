/*
 * Acts as the front end of the 3D skin gallery, connecting the drag controller, the item
 * collection, the control panel and the pool. It raises their events again as OnMove, OnTap,
 * OnChange and OnHitBorder for the screen controller. Init wires the events and fills the pool
 * once; Populate then lays out a skin list and may be called again whenever the theme changes. The
 * selection and preview methods switch dragManager.enabled off and on, locking scrolling while one
 * item is isolated.
 */
using telvivik.fluffyfall.skins;
using telvivik.fluffyfall.ui;
using telvivik.fluffyfall.world;
using System.Collections.Generic;
using UnityEngine;

namespace telvivik.fluffyfall.gallery
{
    public class GalleryWorldManager : MonoBehaviour
    {
        #region SERIALIZABLE_FIELDS
        [SerializeField]
        GalleryItems items;

        [SerializeField]
        private GalleryFluffiesPool pool;

        [SerializeField]
        private GalleryDrag dragManager;

        [SerializeField]
        private GalleryControlPanel controlPanel;
        public GalleryControlPanel ControlPanel { get { return controlPanel; } }

        [SerializeField]
        private AudioSource galleryDop;

        [SerializeField]
        private GalleryScreenController galleryscreencontroller;
        #endregion

        /// <summary>
        /// Returned unchanged by GetSelectedPosition; nothing in this class assigns it.
        /// </summary>
        public FluffyPosition fluffyPosition;

        #region ACCESSORS
        /// <summary>
        /// Reads through the focused item, so it requires Populate to have run.
        /// </summary>
        public Skin FocusedSkin { get { return items.FocusedItem.Skin; } }
        #endregion

        #region EVENTS
        public event System.Action<Skin, float> OnMove;
        public event System.Action OnTap;
        public event System.Action<Skin> OnChange;
        public event System.Action<bool> OnHitBorder;
        #endregion

        #region PUBLIC_METHODS
        /// <summary>
        /// Handlers are added with +=, so each extra call adds another copy of each subscription;
        /// the pool is generated before any Populate needs it.
        /// </summary>
        public void Init(FluffiesSkins skins)
        {
            dragManager.OnFocusChange += OnFocusChange;
            dragManager.OnMove += OnDragMove;
            dragManager.OnGalleryHitBorder += (isRight) => { if (OnHitBorder != null) OnHitBorder(isRight); };
            controlPanel.OnTap += TapAction;
            pool.Generate();
        }

        public void Populate(List<Skin> skins)
        {
            // The drag range is the skin count times the horizontal item spacing, for example 10
            // skins at 2.5 gives 25. Drag is set up before items because items.Init receives
            // dragManager.
            dragManager.Init(controlPanel, skins.Count * items.Offset.x);
            items.Init(skins, pool, dragManager);
        }

        private void TapAction()
        {
            if (OnTap != null)
            {
                OnTap();
            }
        }

        /// <summary>
        /// The focus sound plays only when OnChange has a listener, the gallery screen's
        /// CanvasGroup is interactable, and the sound is not already playing.
        /// </summary>
        private void OnFocusChange(GalleryItem item)
        {
            if (OnChange != null)
            {
                OnChange(item.Skin);
                if(galleryscreencontroller.gameObject.GetComponent<CanvasGroup>().interactable && !galleryDop.isPlaying)
                    galleryDop.Play();
            }
            
        }

        private void OnDragMove()
        {
            if (OnMove != null)
            {
                // Passes the focused item's current scale so listeners can size related UI.
                OnMove(FocusedSkin, items.FocusedItem.GetScale());
            }
        }

        public void PreSelectSkin(Skin skin)
        {
            items.SelectSkin(skin);
        }

        /// <summary>
        /// Matches by guid and positions at once; Find returns null if the skin is not in the
        /// current population.
        /// </summary>
        public void FocusSkin(Skin skin)
        {
            dragManager.PositionTo(items.Items.Find(i => i.Skin.guid == skin.guid));
        }

        /// <summary>
        /// Same lookup as FocusSkin, but animated over 0.3 seconds; callback runs when the drag
        /// completes.
        /// </summary>
        public void AnimateFocusSkin(Skin skin, System.Action callback)
        {
            dragManager.DragTo(items.Items.Find(i => i.Skin.guid == skin.guid), 0.3f, callback);
        }

        public void ShowFocused(bool display)
        {
            items.FocusedItem.Show(display);
        }

        /// <summary>
        /// Order matters: the focused item is marked selected before the others are hidden relative
        /// to it, and dragging is locked so focus cannot move afterwards.
        /// </summary>
        public Skin Select()
        {
            items.SelectFocused();
            dragManager.enabled = false;
            items.HideAllButSelected();
            return items.SelectedItem.Skin;
        }

        /// <summary>
        /// Drag is disabled first, then the focused item is recentered over 0.1 seconds before
        /// being isolated for preview.
        /// </summary>
        public void EnterPreview()
        {
            dragManager.enabled = false;
            dragManager.DragTo(items.FocusedItem, 0.1f,()=> { });
            items.FocusedItem.EnterPreview(controlPanel);
            items.HideAllButFocused();
            galleryDop.Play();
        }

        public void ExitPreview()
        {
            // Reverses EnterPreview: restores dragging, takes the focused item out of preview and
            // shows the other items again.
            dragManager.enabled = true;
            items.FocusedItem.ExitPreview();
            items.ShowAllButFocused();
            galleryDop.Play();
        }

        public void Show()
        {
            items.ShowAllButFocused();
        }

        public void ShowFocused()
        {
            items.FocusedItem.Show(true);
            items.FocusedItem.SetFocus(true);
            dragManager.enabled = true;
        }

        public void Hide()
        {
            // Hides every item, the selected one last.
            items.HideAllButSelected();
            items.SelectedItem.Hide();
        }

        public FluffyPosition GetSelectedPosition()
        {
            return fluffyPosition;
        }

        public void DisableControls()
        {
            dragManager.enabled = false;
        }
        public void EnableControls()
        {
            dragManager.enabled = true;
        }

        public void UpdateSkinStatuses()
        {
            foreach (GalleryItem g in items.Items)
            {
                g.UpdateSkinStatus();
            }
        }
        #endregion

    }
}
