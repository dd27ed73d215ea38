/*
 * Holds an offset and a test flag that forces iPhone X handling; the flag counts only in debug
 * builds, and Awake does nothing.
 */
using telvivik.fluffyfall.game;
using UnityEngine;

namespace telvivik.fluffyfall.ui
{

    public class iPhoneXTopDown : MonoBehaviour
    {
        [SerializeField] float offset = 0f;
        [SerializeField, Header("Testing")] bool forceIphoneX = false;

        public bool ForceIphoneX => Debug.isDebugBuild ? forceIphoneX : false;
        private void IsIphoneX(out bool isIphoneX)
        {
            isIphoneX = ForceIphoneX;
        }

        void Awake()
        {
        }
    }
}
