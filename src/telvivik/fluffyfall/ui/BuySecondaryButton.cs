using System;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    /// <summary>
    /// The gallery's second buy button: a store price for the shine of an owned skin, or a gold
    /// price. A Disabled one shows its price but cannot be clicked.
    /// </summary>
    public class BuySecondaryButton : MonoBehaviour
    {
        public enum ButtonType
        {
            Classic,
            Gold,
            Disabled
        }

        [SerializeField] private Button button;
        [SerializeField] private Text buttonText;
        [SerializeField] private Image buttonImage;
        [SerializeField] private Color classicColor;
        [SerializeField] private Color goldColor;
        [SerializeField] private Color disabledColor;

        public event Action OnButtonClicked;

        private void Awake()
        {
            button.onClick.AddListener(() =>
            {
                if (OnButtonClicked != null)
                {
                    OnButtonClicked();
                }
            });
        }

        /// <summary>
        /// Handlers added for an earlier skin are dropped, so a click only buys the focused one.
        /// </summary>
        public void ClearEvents()
        {
            OnButtonClicked = null;
        }

        public void Show(string label, ButtonType type)
        {
            gameObject.SetActive(true);
            buttonText.text = label;
            button.interactable = type != ButtonType.Disabled;
            buttonImage.color = type == ButtonType.Classic ? classicColor : type == ButtonType.Gold ? goldColor : disabledColor;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
