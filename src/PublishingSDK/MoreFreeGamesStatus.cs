/*
 * Status passed to MoreFreeGamesStatusChanged; availability is split into with and without new
 * games.
 */
namespace PublishingSDK
{
	public enum MoreFreeGamesStatus
	{
		NOT_AVAILABLE,
		AVAILABLE,
		AVAILABLE_WITH_NEW_GAMES
	}
}
