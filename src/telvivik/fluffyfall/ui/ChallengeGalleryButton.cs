/*
 * Labels a gallery button with the challenge name plus " CHALLENGE", so "ICE" becomes "ICE
 * CHALLENGE".
 */
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    public class ChallengeGalleryButton : MonoBehaviour
    {
        [SerializeField] private Text buttonText;

        public void SetChallenge(string challengeName)
        {
            buttonText.text = challengeName + " CHALLENGE";
        }
    }
}
