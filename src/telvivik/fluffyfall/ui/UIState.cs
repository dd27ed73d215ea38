/*
 * Top-level UI screens; MainMenu is zero and so is the default value.
 */
namespace telvivik.fluffyfall.ui
{
	public enum UIState
	{
		MainMenu,
		Gallery,
		Gatcha,
		InGame,
		EndGame,
		Settings
	}
}
