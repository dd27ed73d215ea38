/*
 * Three rarity tiers; Common is zero and so is the default value.
 */
namespace telvivik.fluffyfall.skins
{
	public enum Rarity
	{
		Common,
		Rare,
		Special
	}
}
