using System;

namespace telvivik.fluffyfall.themes
{
    /// <summary>
    /// One theme of the strip; a disabled theme gets no page.
    /// </summary>
    [Serializable]
    public class ThemeSheet
    {
        public ThemeId themeId;
        public bool isEnabled;
    }
}
