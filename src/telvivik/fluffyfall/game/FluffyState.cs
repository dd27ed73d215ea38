/*
 * Two states, Controlled and Idle; Controlled is zero and so is the default.
 */
namespace telvivik.fluffyfall.game
{
	public enum FluffyState
	{
		Controlled,
		Idle
	}
}
