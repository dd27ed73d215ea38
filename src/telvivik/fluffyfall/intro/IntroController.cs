/*
 * Forwards the intro-end signal to ApplicationManager's OnIntroEnd.
 */
using quarefen.talvetia.commons;
using UnityEngine;

namespace telvivik.fluffyfall.intro
{
    public class IntroController : MonoBehaviour
    {
        public void TriggerIntroEnd()
        {
            ApplicationManager.Instance.OnIntroEnd();
        }
    }
}
