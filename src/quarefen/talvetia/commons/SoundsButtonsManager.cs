/*
 * Plays the regular click sound on pointer down over an interactable Button and a release sound on
 * pointer up or exit, pairing them through wasPressed. Each AudioManager call is skipped while no
 * AudioManager instance exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace quarefen.talvetia.commons
{
    [RequireComponent(typeof(Button))]
    public class SoundsButtonsManager : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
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
                // The flag is set even when no AudioManager exists, so the click is only skipped,
                // not forgotten.
                wasPressed = true;
                if (AudioManager.Instance)
                {
                    AudioManager.Instance.ButtonClick();
                }
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Without an AudioManager the flag is not cleared, so a release sound can still play
            // on a later up or exit once an instance exists.
            if (wasPressed == true && AudioManager.Instance)
            {
                AudioManager.Instance.ButtonRelease();
                wasPressed = false;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (wasPressed == true && AudioManager.Instance)
            {
                AudioManager.Instance.ButtonRelease();
                wasPressed = false;
            }
        }
    }
}
