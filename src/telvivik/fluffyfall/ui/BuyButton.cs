/*
 * Sets up a skin's buy button from the skin's ownership and its store price. SetStatus hides the
 * whole button for owned skins and shows the not-in-gatcha note whenever the skin's flag says it
 * is unavailable. When a price is wanted, it asks IAPManager for the price string. It then either
 * shows that price with the enabled colors or shows the lock with the disabled colors.
 */
using telvivik.fluffyfall.iap;
using telvivik.fluffyfall.skins;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    public class BuyButton : MonoBehaviour
    {
        [SerializeField] private Image buttonImage;
        [SerializeField] private Image buttonShadow;
        [SerializeField] private Image rainbowIcon;
        [SerializeField] private Image lockIcon;
        [SerializeField] private Text buttonText;
        [SerializeField] private GameObject buyGameObject;
        [SerializeField] private Color enabledColor;
        [SerializeField] private Color enabledShadowColor;
        [SerializeField] private Color disabledColor;
        [SerializeField] private Color disabledShadowColor;

        // This gameobject should have text saying that this skin is not available in gatcha!
        [SerializeField] private GameObject notAvailableInGatchaText;

        private string textKey;

        private void Awake()
        {
            // Captures the text set in the editor before SetStatus can replace it with a price.
            textKey = buttonText.text;
        }

        public void SetStatus(Skin skin, bool showPrice)
        {
            gameObject.SetActive(!skin.IsOwned);
            notAvailableInGatchaText.SetActive(!skin.availableInGatcha);

            // Owned skins were already hidden above, and with showPrice false the button keeps its
            // current look.
            if (skin.IsOwned || !showPrice)
            {
                return;
            }

            var price = IAPManager.Instance.GetProductPrice(skin);

            // A null or empty price string switches the button to its locked, disabled state.
            if (!string.IsNullOrEmpty(price))
            {
                buttonText.text = price;
                buttonText.enabled = true;
                rainbowIcon.enabled = true;
                lockIcon.gameObject.SetActive(false);

                buyGameObject.SetActive(true);

                buttonImage.color = enabledColor;
                buttonShadow.color = enabledShadowColor;
            }
            else
            {
                buttonText.enabled = false;
                rainbowIcon.enabled = false;
                lockIcon.gameObject.SetActive(true);
                buyGameObject.SetActive(false);

                buttonImage.color = disabledColor;
                buttonShadow.color = disabledShadowColor;
            }
        }
    }
}
