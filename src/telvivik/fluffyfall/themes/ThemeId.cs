/*
 * Fourteen theme identifiers; Color is zero and so is the default value.
 */
namespace telvivik.fluffyfall.themes
{
	public enum ThemeId
	{
		Color,
		Fruit,
		Animal,
		Machine,
		Sweet,
		Cake,
		City,
		Food,
		Nature,
		Game,
		Stone,
		Halloween,
		Christmas,
		Special
	}
}
