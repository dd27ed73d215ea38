/*
 * Application phases, from Startup through Splash and Loading to Main and Game.
 */
namespace quarefen.talvetia.commons
{
	public enum ApplicationState
	{
		Startup,
		Splash,
		Loading,
		FTUE,
		Gatcha,
		Main,
		Game
	}
}
