/*
 * Owns the loading screen and creates popups from a template. Each popup is instantiated as a
 * child of this object, so the newest sits last and receives the Escape key. Each Display method
 * wraps the caller's callbacks to keep a count of open popups, which drives a shared dimming
 * image. While a loading screen is shown, the UIManager's back button is switched off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    public class PopupController : MonoBehaviour
    {
        [SerializeField]
        private Popup popupTemplate;
        /// <summary>
        /// First Image found among this object's children, its own Image included; it dims the
        /// screen behind popups and is hidden until one opens.
        /// </summary>
        private Image underImage;
        // Popups shown and not yet answered; the dimmer stays while one is left.
        private int shownPopups;


        [SerializeField]
        private GameObject loadingScreen;
        [SerializeField]
        private Text loadingMessage;
        [SerializeField]
        private Button cancelLoading;

        private void Awake()
        {
            underImage = GetComponentInChildren<Image>();
            underImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Blocks the back button while shown. The cancel button hides the loading screen and then
        /// calls cancelCallback.
        /// </summary>
        public void DisplayCancelableLoading(string message, Action cancelCallback)
        {
            loadingMessage.text = message;
            UIManager.Instance.canBackButton = false;
            loadingScreen.SetActive(true);
            cancelLoading.gameObject.SetActive(true);
            cancelLoading.onClick.RemoveAllListeners();
            cancelLoading.onClick.AddListener(() => { HideLoading(); cancelCallback(); });
        }

        /// <summary>
        /// Same screen with the cancel button hidden, so only HideLoading closes it.
        /// </summary>
        public void DisplayLoading(string message)
        {
            loadingMessage.text = message;
            UIManager.Instance.canBackButton = false;
            loadingScreen.SetActive(true);
            cancelLoading.gameObject.SetActive(false);
        }

        /// <summary>
        /// Re-enables the back button whatever its state was before.
        /// </summary>
        public void HideLoading()
        {
            UIManager.Instance.canBackButton = true;
            loadingScreen.SetActive(false);
        }

        public void DisplayPopup(string message, string ok, Action callback)
        {
            var popup = Instantiate(popupTemplate, transform);
            underImage.gameObject.SetActive(true);
            shownPopups++;
            // The dimmer is switched off, once no other popup is left, before the caller's
            // callback, so the callback can open another popup and turn it back on.
            popup.DisplayPopup(message, ok, () => { underImage.gameObject.SetActive(--shownPopups > 0); callback(); });
        }

        public void DisplayDialog(string message, string ok, string cancel, Action<bool> callback)
        {
            var popup = Instantiate(popupTemplate, transform);
            underImage.gameObject.SetActive(true);
            shownPopups++;
            // With two dialogs open the count is 2. Answering one leaves 1 and the dimmer on;
            // answering the other gives 0 and turns it off.
            popup.DisplayDialog(message, ok, cancel, (result) => { underImage.gameObject.SetActive(--shownPopups > 0); callback(result); });
        }

        public void DisplayClosableDialog(string message, string choice1, string choice2, Action<bool> choiceCallback, Action closeCallback)
        {
            var popup = Instantiate(popupTemplate, transform);
            underImage.gameObject.SetActive(true);
            shownPopups++;
            // Both the choice path and the close path must count the popup answered.
            popup.DisplayClosableDialog(message, choice1, choice2, (result) => { underImage.gameObject.SetActive(--shownPopups > 0); choiceCallback(result); }, () => { underImage.gameObject.SetActive(--shownPopups > 0); closeCallback(); });
        }

        /// <summary>
        /// Same as the plain overload, with colours for the two choice buttons passed through to
        /// the popup.
        /// </summary>
        public void DisplayClosableDialog(string message, string choice1, string choice2, Action<bool> choiceCallback, Action closeCallback, Color choice1Color, Color choice2Color)
        {
            var popup = Instantiate(popupTemplate, transform);
            underImage.gameObject.SetActive(true);
            shownPopups++;
            popup.DisplayClosableDialog(message, choice1, choice2, (result) => { underImage.gameObject.SetActive(--shownPopups > 0); choiceCallback(result); }, () => { underImage.gameObject.SetActive(--shownPopups > 0); closeCallback(); }, choice1Color, choice2Color);
        }
    }
}
