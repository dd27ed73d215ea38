/*
 * Two font roles, classic and title; classic is zero and so is the default.
 */
namespace telvivik.fluffyfall.loca
{
	public enum FontType
	{
		classic,
		title
	}
}
