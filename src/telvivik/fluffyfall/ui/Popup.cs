/*
 * One modal popup: a message with an OK button, an optional cancel button and an optional close
 * button. Each Display method fills the texts, rewires the button listeners and scales the dialog
 * in. Any answer hides the dialog, locks further input and destroys the GameObject when the shrink
 * tween ends. Update maps the Escape key to the popup on top.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    public class Popup : MonoBehaviour
    {
        [SerializeField]
        private Text dialogMessageText;
        [SerializeField]
        private Text dialogOkText;
        [SerializeField]
        private Text dialogCancelText;
        [SerializeField]
        private Button dialogOk;
        [SerializeField]
        private Image imageDialogOk;
        [SerializeField]
        private Button dialogCancel;
        [SerializeField]
        private Image imageDialogCancel;
        [SerializeField]
        private GameObject dialogChild;
        [SerializeField]
        private Button dialogClose;
        [SerializeField]
        private GameObject dialogHeader;

        /// <summary>
        /// Tints each button's image to 70% of its colour and its inner image to the full colour,
        /// then continues as the plain overload does. Color times a float scales all four channels,
        /// alpha included, so (1, 0.5, 0, 1) becomes (0.7, 0.35, 0, 0.7).
        /// </summary>
        public void DisplayClosableDialog(string message, string choice1, string choice2, Action<bool> choiceCallback, Action closeCallback, Color choice1Color, Color choice2Color)
        {
            dialogCancel.image.color = choice2Color * 0.7f;
            imageDialogCancel.color = choice2Color;
            dialogOk.image.color = choice1Color * 0.7f;
            imageDialogOk.color = choice1Color;
            DisplayClosableDialog(message, choice1, choice2, choiceCallback, closeCallback);
        }

        /// <summary>
        /// Shows the header and the cancel button. OK reports true, cancel reports false, and close
        /// calls closeCallback instead; each hides the dialog before its callback.
        /// </summary>
        public void DisplayClosableDialog(string message, string choice1, string choice2, Action<bool> choiceCallback, Action closeCallback)
        {
            dialogHeader.SetActive(true);
            dialogMessageText.text = message;

            dialogOkText.text = choice1;

            dialogCancel.gameObject.SetActive(true);
            dialogCancelText.text = choice2;

            // Listeners are cleared before adding, so only this call's callbacks fire.
            dialogOk.onClick.RemoveAllListeners();
            dialogOk.onClick.AddListener(()=> { HideDialog(); choiceCallback(true); });

            dialogCancel.onClick.RemoveAllListeners();
            dialogCancel.onClick.AddListener(() => { HideDialog(); choiceCallback(false); });

            dialogClose.onClick.RemoveAllListeners();
            dialogClose.onClick.AddListener(() => { HideDialog(); closeCallback(); });

            ShowDialog();
        }


        /// <summary>
        /// Hides the cancel button and, unlike the dialog forms, runs the callback before hiding.
        /// The header and close button keep whatever state they already had.
        /// </summary>
        public void DisplayPopup(string message, string ok, Action callback)
        {
            dialogMessageText.text = message;

            dialogOkText.text = ok;

            dialogCancel.gameObject.SetActive(false);

            dialogOk.onClick.RemoveAllListeners();
            dialogOk.onClick.AddListener(() => { callback(); HideDialog(); });

            ShowDialog();
        }

        /// <summary>
        /// Two-button form: OK reports true and cancel reports false, with the dialog hidden before
        /// the callback.
        /// </summary>
        public void DisplayDialog(string message, string ok, string cancel, Action<bool> callback)
        {
            dialogMessageText.text = message;

            dialogOkText.text = ok;

            dialogCancel.gameObject.SetActive(true);
            dialogCancelText.text = cancel;

            dialogOk.onClick.RemoveAllListeners();
            dialogOk.onClick.AddListener(() => { HideDialog();callback(true); });

            dialogCancel.onClick.RemoveAllListeners();
            dialogCancel.onClick.AddListener(() => {HideDialog(); callback(false);});

            ShowDialog();
        }


        /// <summary>
        /// Scales the content to full size and fades this GameObject's own Image to 80% black over
        /// 0.1 s.
        /// </summary>
        private void ShowDialog()
        {
            dialogChild.transform.DOScale(1, 0.1f);
            GetComponent<Image>().DOColor(new Color(0, 0, 0, 0.8f), 0.1f);
        }

        private void HideDialog()
        {
            // Neither the buttons nor the back key answer while it hides, so a callback runs once.
            enabled = false;
            dialogOk.interactable = dialogCancel.interactable = dialogClose.interactable = false;
            GetComponent<Image>().DOColor(new Color(0, 0, 0, 0), 0.1f);
            // The popup destroys itself when the shrink ends, so each instance is used once.
            dialogChild.transform.DOScale(0, 0.1f).OnComplete(() => Destroy(this.gameObject));
        }

        private void Update()
        {
            // Escape, the Android back key, acts on the top popup only, the last one added beside
            // it: on its first visible button, close, then cancel, then OK.
            if (Input.GetKeyUp(KeyCode.Escape) && transform.GetSiblingIndex() == transform.parent.childCount - 1)
            {
                Kilogger.Debug("esc key up : "+dialogClose.gameObject.activeInHierarchy);
                if (dialogClose && dialogClose.gameObject.activeInHierarchy)
                {
                    dialogClose.onClick.Invoke();
                }
                else if (dialogCancel && dialogCancel.gameObject.activeInHierarchy)
                {
                    dialogCancel.onClick.Invoke();
                }
                else if (dialogOk && dialogOk.gameObject.activeInHierarchy)
                {
                    dialogOk.onClick.Invoke();
                }
            }
        }
    }
}
