/*
 * Empty settings asset that only supplies RandomSkinService's settings type.
 */
using quarefen.core;
using UnityEngine;

namespace telvivik.fluffyfall.services
{
    [CreateAssetMenu(menuName = "Services/Random Skin Data")]
    public class RandomSkinServiceData : ServiceSettings
    {
    }
}
