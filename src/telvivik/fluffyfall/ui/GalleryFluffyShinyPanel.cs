/*
 * Wires the two buttons that switch a gallery skin between its normal and shiny look, and scales
 * the panel. Setup clears the old listeners and then picks one of three states. An unowned skin
 * gets disabled buttons. An owned shiny makes the buttons toggle the saved shiny-activated flag. A
 * shiny not yet owned makes them toggle a preview flag kept before purchase. Each change made
 * through a button updates the two selection images and calls attributeChanged when it isn't null.
 */
using UnityEngine;
using UnityEngine.UI;
using telvivik.fluffyfall.data;

namespace telvivik.fluffyfall.ui
{
    public class GalleryFluffyShinyPanel : MonoBehaviour
    {
        [SerializeField]
        Button normalButton;

        [SerializeField]
        Button shinyButton;

        [SerializeField]
        Image normalImage;

        [SerializeField]
        GameObject lockImage;

        [SerializeField]
        GameObject selectionImageNormal;

        [SerializeField]
        GameObject selectionImageShiny;

        [SerializeField]
        GridLayoutGroup gridButton;

        public void Setup(Skin skin, System.Action attributeChanged)
        {
            // Without this, repeated Setup calls on the same panel would stack handlers from
            // earlier skins.
            shinyButton.onClick.RemoveAllListeners();
            normalButton.onClick.RemoveAllListeners();

            //fluffy not owned
            if (!skin.IsOwned)
            {
                shinyButton.interactable = false;
                normalButton.interactable = false;
                selectionImageNormal.SetActive(false);
                selectionImageShiny.SetActive(false);
                // The early return leaves the lock image, the color and the normal button's
                // visibility as a previous Setup left them.
                return;
            }

            //fluffy owned
            shinyButton.interactable = true;
            normalButton.interactable = true;
            selectionImageNormal.SetActive(true);
            selectionImageShiny.SetActive(false);

            normalImage.color = skin.color;

            //shiny owned
            if (skin.IsShiny)
            {
                lockImage.SetActive(false);
                shinyButton.onClick.AddListener(() =>
                {
                    // Clicking shiny while shiny is already active does nothing, so
                    // attributeChanged is not called.
                    if (!skin.IsShinyActivated)
                    {
                        selectionImageShiny.SetActive(true);
                        selectionImageNormal.SetActive(false);
                        DataManager.Instance.Save.SetShinyActivated(skin, true);
                        if (attributeChanged != null)
                            attributeChanged();
                    }
                });
                // For Special rarity the normal button is disabled and hidden, so an owned shiny
                // can't be switched back from this panel.
                if (skin.rarity == Rarity.Special)
                {
                    normalButton.interactable = false;
                    normalButton.gameObject.SetActive(false);
                }
                else
                {
                    normalButton.gameObject.SetActive(true);

                    normalButton.onClick.AddListener(() =>
                    {
                        if (skin.IsShinyActivated)
                        {
                            selectionImageNormal.SetActive(true);
                            selectionImageShiny.SetActive(false);
                            DataManager.Instance.Save.SetShinyActivated(skin, false);

                            if (attributeChanged != null)
                                attributeChanged();

                        }
                    });
                }
            } //shiny not owned
            else
            {
                lockImage.SetActive(true);
                normalButton.gameObject.SetActive(true);
                shinyButton.onClick.AddListener(() =>
                {
                    selectionImageNormal.SetActive(false);
                    selectionImageShiny.SetActive(true);

                    // With no guard here, every click writes the preview flag and calls
                    // attributeChanged, even when the state is unchanged.
                    DataManager.Instance.Save.SetShinyForPrevisualisationBeforeIAPActivated(skin, true);

                    if (attributeChanged != null)
                        attributeChanged();

                });

                normalButton.onClick.AddListener(() =>
                {
                    selectionImageNormal.SetActive(true);
                    selectionImageShiny.SetActive(false);
                    DataManager.Instance.Save.SetShinyForPrevisualisationBeforeIAPActivated(skin, false);

                    if (attributeChanged != null)
                        attributeChanged();
                });
            }

            // The saved flags decide the final selection and override the defaults set above.
            // Either the real flag or the preview flag selects shiny.
            if (skin.IsShinyActivated || skin.IsShinyPrevisualisationBeforeIAPActivated)
            {
                selectionImageShiny.SetActive(true);
                selectionImageNormal.SetActive(false);
            }
            else
            {
                selectionImageShiny.SetActive(false);
                selectionImageNormal.SetActive(true);
            }
        }

        public void UpdateScale(float displayScale)
        {

            // Cell size scales linearly from 0 to 90x90, so displayScale 0.5 gives 45x45.
            // Vector2.Lerp clamps, so values above 1 stay at 90.
            gridButton.cellSize = Vector2.Lerp(Vector2.zero, new Vector2(90, 90), displayScale);

            selectionImageNormal.transform.localScale = new Vector3(displayScale, displayScale, displayScale);
            selectionImageShiny.transform.localScale = new Vector3(displayScale, displayScale, displayScale);
        }
    }
}
