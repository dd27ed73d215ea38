/*
 * Two font kinds, which get the implicit values 0 and 1.
 */
namespace telvivik.fluffyfall.data
{
    public enum FontType
    {
        classic,
        title
    }
}
