/*
 * Skin rarity tiers 0 to 2. The gallery panel hides the normal button for Special.
 */
namespace telvivik.fluffyfall.data
{
    public enum Rarity
    {
        Common = 0,
        Rare = 1,
        Special = 2
    }
}
