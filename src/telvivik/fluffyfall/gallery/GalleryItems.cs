/*
 * Builds and tracks the row of gallery items for a list of skins, and remembers which item is
 * focused and which is selected. Init rebuilds the row, and afterwards FocusedItem follows
 * GalleryDrag's focus events. Selection is copied from focus or looked up by skin, and the helpers
 * animate every item except the focused or selected one.
 */
using telvivik.fluffyfall.skins;
using System.Collections.Generic;
using UnityEngine;

namespace telvivik.fluffyfall.gallery {
    public class GalleryItems : MonoBehaviour {
        [SerializeField]
        private List<GalleryItem> items;
        [SerializeField]
        private Vector3 itemsOffset;

        [SerializeField]
        private GalleryItem itemTemplate;

        public Vector3 Offset { get { return itemsOffset; } }
        public List<GalleryItem> Items { get { return items; } }
        public GalleryItem FocusedItem { get; private set; }
        public GalleryItem SelectedItem { get; private set; }

        public void Init (List<Skin> skins, GalleryFluffiesPool pool, GalleryDrag dragManager) {
            if(items != null) {
                foreach(var item in items) {
                    item.PrepareDestroy ();
                    Destroy (item.gameObject);
                }
            }

            items = new List<GalleryItem> ();

            // Unsubscribing first keeps repeated Init calls from registering the handler more than
            // once.
            dragManager.OnFocusChange -= OnFocusChanged;
            dragManager.OnFocusChange += OnFocusChanged;
            Vector3 position = Vector3.zero;
            foreach(var skin in skins) {
                GalleryItem item = Instantiate (itemTemplate, transform, false);
                // Items sit at whole multiples of itemsOffset in local space, so the third skin is
                // at twice the offset; each one starts hidden.
                item.transform.localPosition = position;
                item.Init (pool, skin);
                items.Add (item);
                position += itemsOffset;
                item.Hide ();
            }
        }

        public void SelectFocused () {
            SelectedItem = FocusedItem;
        }

        private void OnFocusChanged (GalleryItem newFocus) {
            FocusedItem = newFocus;
        }

        public void SelectSkin (Skin skin) {
            // Matches by guid and leaves SelectedItem null when no item has that skin.
            SelectedItem = items.Find (i => i.Skin.guid == skin.guid);
        }

        public void HideAllButFocused () {
            foreach(var i in items) {
                if(i == FocusedItem)
                    continue;
                i.AnimateHide ();
            }
        }

        public void ShowAllButFocused () {
            foreach(var i in items) {
                if(i == FocusedItem)
                    continue;
                i.AnimateShow ();
            }
        }

        public void HideAllButSelected () {
            foreach(var i in items) {
                if(i == SelectedItem)
                    continue;
                i.AnimateHide ();
            }
        }
    }
}
