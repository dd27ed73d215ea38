/*
 * Three availability results for an ad: not available, capping reached, or available.
 */
namespace PublishingSDK
{
	public enum AdAvailableStatus
	{
		NOT_AVAILABLE,
		CAPPING_REACHED,
		AVAILABLE
	}
}
