using System.Collections.Generic;
using UnityEngine;

namespace telvivik.fluffyfall.themes
{
    /// <summary>
    /// The gallery's theme strip, in display order.
    /// </summary>
    [CreateAssetMenu(menuName = "Data/Themes")]
    public class Themes : ScriptableObject
    {
        public List<ThemeSheet> themes;
    }
}
