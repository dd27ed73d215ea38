/*
 * Keeps a splash screen alive across scene loads and later fades its images out before destroying
 * itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    public class LoadingScreenController : MonoBehaviour
    {
        [SerializeField] private GameObject splash;

        [SerializeField] private Image[] FadeImages;
        
        public void Awake()
        {
            splash.gameObject.SetActive(true);
        }

        public void DisplayLoadingScreen()
        {
            DontDestroyOnLoad(gameObject);
            gameObject.SetActive(true);
            splash.gameObject.SetActive(true);
        }

        /// <summary>
        /// Fades each image to transparent white over 0.2 seconds; every tween's completion
        /// deactivates and destroys this object, and with no images nothing is destroyed.
        /// </summary>
        public void Destroy()
        {
            for (int i = 0; i < FadeImages.Length; i++)
            {
                FadeImages[i].DOColor(new Color(1, 1, 1, 0), 0.2f).OnComplete(() =>
                {
                    gameObject.SetActive(false);
                    Destroy(gameObject);
                });
            }
        }
    }
}
