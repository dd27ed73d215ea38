/*
 * Passes an ice level straight to the _IceEffect float of the vignette image's material; no range
 * is enforced here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.effects
{
    public class IceEffectManager : MonoBehaviour
    {
        [SerializeField] RawImage vignetting;

        public void SetIceLevel(float iceLevel)
        {
            vignetting.material.SetFloat("_IceEffect", iceLevel);
        }
    }
}
