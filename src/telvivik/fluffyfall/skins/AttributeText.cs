namespace telvivik.fluffyfall.skins
{
    public static class AttributeText
    {
        /// <summary>
        /// Translation key of an attribute's description, e.g. iceResistant gives
        /// "ATTRIBUTE ICERESISTANT".
        /// </summary>
        public static string GetText(this Attribute attribute)
        {
            return "ATTRIBUTE " + attribute.ToString().ToUpper();
        }
    }
}
