/*
 * Plays a big-button click on pointer down over an interactable Button, then one release sound
 * when the pointer is lifted or leaves. The wasPressed flag links each click to its release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace quarefen.talvetia.commons
{
    [RequireComponent(typeof(Button))]
    public class SoundsBigButtonsManager : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {

        /// <summary>
        /// Set only by a press on an interactable button, and cleared by whichever of pointer up or
        /// pointer exit fires first, so the other one plays nothing and each press yields at most
        /// one release sound.
        /// </summary>
        private bool wasPressed = false;
        private Button button;

        void Awake()
        {
            button = GetComponent<Button>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (button.interactable == true)
            {
                wasPressed = true;
                AudioManager.Instance.BigButtonClick();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (wasPressed == true)
            {
                AudioManager.Instance.ButtonRelease();
                wasPressed = false;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (wasPressed == true)
            {
                AudioManager.Instance.ButtonRelease();
                wasPressed = false;
            }
        }
    }
}
