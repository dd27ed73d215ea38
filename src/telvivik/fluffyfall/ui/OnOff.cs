/*
 * Two-state switch where Off is zero, so default(OnOff) is Off.
 */
namespace telvivik.fluffyfall.ui
{
	public enum OnOff
	{
		Off,
		On
	}
}
