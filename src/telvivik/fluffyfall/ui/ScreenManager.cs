/*
 * Applies device settings in Init: an optional target frame rate, single-touch input, and a
 * full-screen resolution reduced by a factor chosen from the screen width. It is also a scene
 * singleton, and Awake destroys the whole GameObject of any duplicate.
 */
using quarefen.tools.editortools;
using UnityEngine;

namespace telvivik.fluffyfall.ui
{
    public class ScreenManager : MonoBehaviour
    {
        static ScreenManager instance;

        public static ScreenManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<ScreenManager>();
                    if (!instance)
                        Kilogger.Warn("There is no ScreenManager but one script is trying to access it");
                }

                return instance;
            }
        }

        void Awake()
        {
            if (instance != null)
            {
                if (instance != this)
                    Destroy(gameObject);
            }
            else
                instance = this;
        }

        [SerializeField] bool applyTargetFramerate;

        /// <summary>
        /// Read only when applyTargetFramerate is set; -1 keeps the platform default.
        /// </summary>
        [ActivatedBy("applyTargetFramerate")] [SerializeField] int targetFrameRate = -1;

        public void Init()
        {
            if (applyTargetFramerate)
            {
                Application.targetFrameRate = targetFrameRate;
            }

            // Only one touch is reported at a time.
            Input.multiTouchEnabled = false;

            // PIXEL
            if (Screen.width < 720)
            {
                // The divisor grows with width: 1.125 below 720, 1.25 below 1080, otherwise 1.5.
                // Results are truncated, so 1080x1920 becomes 720x1280 and 640x1136 becomes
                // 568x1009.
                Screen.SetResolution((int) (Screen.width / 1.125f), (int) (Screen.height / 1.125f), true);
            }
            else
            {
                if (Screen.width < 1080)
                {
                    Screen.SetResolution((int) (Screen.width / 1.25f), (int) (Screen.height / 1.25f), true);
                }
                else
                {
                    Screen.SetResolution((int) (Screen.width / 1.5f), (int) (Screen.height / 1.5f), true);
                }
            }
        }
    }
}
