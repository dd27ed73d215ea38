/*
 * Styles a skin's name label and attribute description for the gallery. The styling depends on
 * whether the skin is shiny and owned, locked or new. The panel's first child can also be scaled
 * on demand.
 */
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.skins;
using UnityEngine;
using UnityEngine.UI;
using Rarity = telvivik.fluffyfall.skins.Rarity;

namespace telvivik.fluffyfall.ui {
    public class GalleryFluffyNamePanel : MonoBehaviour {
        [Header ("Fluffy Name")]
        [SerializeField]
        private Text fluffyName;
        [SerializeField]
        private Shadow fluffyNameShadow;
        [SerializeField]
        private Outline[] fluffyNameOutline;

        [Header ("Description")]
        [SerializeField]
        private Text descriptionName;
        [SerializeField]
        private Shadow descriptionShadow;
        [SerializeField]
        private Outline[] descriptionOutline;

        [Header ("Lock")]
        [SerializeField]
        private Image lockIcon;
        [SerializeField, Range (0f, 1f)]
        private float lockedAlpha;
        [SerializeField]
        private Color AlphaColor;

        [Header ("New")]
        [SerializeField]
        private Image newIcon;
        [SerializeField]
        private CanvasGroup alphaGroup;

        [Header ("RainBow")]
        [SerializeField]
        private Image rainbowIcon;
        [SerializeField]
        private Material RainBow;

        public void UpdateName (Skin skin, bool isLocked, bool isNew, bool hideDescriptionIfNotShiny = false) {
            // Outline components are fetched again on each call and replace the serialized arrays.
            fluffyNameOutline = fluffyName.GetComponents<Outline> ();
            descriptionOutline = descriptionName.GetComponents<Outline> ();

            bool isShinyAndOwned = skin.IsShiny && skin.IsOwned;
            // Shiny owned skins get two leading spaces, the rainbow material and icon, and a
            // 30-unit shift to the left; otherwise the label returns to the origin with no
            // material.
            fluffyName.text = (isShinyAndOwned ? "  " : string.Empty) + skin.name;
            fluffyName.material = isShinyAndOwned ? RainBow : null;
            newIcon.enabled = isNew;
            rainbowIcon.enabled = isShinyAndOwned;
            fluffyName.transform.localPosition = isShinyAndOwned ? new Vector3 (-30, 0, 0) : new Vector3 (0, 0, 0);
            // Locked names are white at 0.3 alpha with AlphaColor shadow and outlines; other names
            // are opaque white with black effects.
            fluffyName.color = isLocked ? new Color (1, 1, 1, 0.3f) : Color.white;
            fluffyNameShadow.effectColor = isLocked ? AlphaColor : Color.black;
            for(int i = 0; i < fluffyNameOutline.Length; i++)
                fluffyNameOutline[i].effectColor = isLocked ? AlphaColor : Color.black;

            descriptionName.enabled = true;
            // The description is hidden only when the caller asks for it and the skin is not shiny
            // and owned.
            if(!isShinyAndOwned && hideDescriptionIfNotShiny)
                descriptionName.enabled = false;
            // Each attribute's GetText key is looked up in DataManager's translation table.
            string att = string.Empty;
            // One line for each attribute.
            foreach(var item in skin.attributes)
                att += (att.Length > 0 ? "\n" : string.Empty) + DataManager.Instance.Translation[item.GetText ()];
            descriptionName.text = att;

            // Common and Rare share rareColor and Special uses specialColor; any other rarity
            // keeps the label's current color.
            switch(skin.rarity) {
                case Rarity.Common:
                case Rarity.Rare:
                    descriptionName.color = DataManager.Instance.Skins.rareColor;
                    break;
                case Rarity.Special:
                    descriptionName.color = DataManager.Instance.Skins.specialColor;
                    break;
            }
            // Skins that are not shiny and owned are faded: the color moves 57.5% toward white and
            // gets alpha 0.4, so pure red (1,0,0) becomes (1,0.575,0.575,0.4).
            Color normalized = isShinyAndOwned ? descriptionName.color : Color.Lerp (descriptionName.color, Color.white, 0.575f);
            descriptionName.color = new Color (normalized.r, normalized.g, normalized.b, isShinyAndOwned ? 1f : 0.4f);
            descriptionShadow.effectColor = isShinyAndOwned ? Color.black : AlphaColor;
            for(int i = 0; i < descriptionOutline.Length; i++)
                descriptionOutline[i].effectColor = isShinyAndOwned ? Color.black : AlphaColor;
        }


        public void UpdateScale (float displayScale) {
            // Scales only the first child uniformly and leaves this transform's own scale
            // untouched.
            transform.GetChild (0).localScale = Vector3.one * displayScale;
        }
    }
}
