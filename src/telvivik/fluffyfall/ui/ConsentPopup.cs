using System;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    /// <summary>
    /// Start-up popup for the terms of use: the start-up waits until its button is clicked.
    /// </summary>
    public class ConsentPopup : MonoBehaviour
    {
        [SerializeField]
        private Button acceptButton;

        public void Show(Action onAccepted)
        {
            Kilogger.Info(GetType().Name.ToUpper() + " :: SHOW");
            gameObject.SetActive(true);
            acceptButton.onClick.RemoveAllListeners();
            acceptButton.onClick.AddListener(() =>
            {
                Kilogger.Info(GetType().Name.ToUpper() + " :: ACCEPTED");
                gameObject.SetActive(false);
                onAccepted();
            });
        }
    }
}
