/*
 * Keeps one screen object alive across scene loads and shows or hides its first child, which
 * starts hidden.
 */
using UnityEngine;

namespace telvivik.fluffyfall.fix
{
    public class DefectsScreenController : MonoBehaviour
    {
        [SerializeField] private GameObject firstChild;

        private void Awake()
        {
            // Because it survives scene changes, Show and Hide keep working after later loads.
            DontDestroyOnLoad(gameObject);
            firstChild.SetActive(false);
        }

        public void Hide()
        {
            firstChild.SetActive(false);
        }

        public void Show()
        {
            firstChild.SetActive(true);
        }
    }
}
