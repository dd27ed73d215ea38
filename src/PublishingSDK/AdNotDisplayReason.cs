/*
 * Reasons passed to IPublishingListener.AdWillNotDisplay when an ad is not shown.
 */
namespace PublishingSDK
{
	public enum AdNotDisplayReason
	{
		INVALID_SERVER_RESPONSE,
		NETWORK_ERROR,
		NO_AD_AVAILABLE,
		ALREADY_SHOWING,
		CANCELLED
	}
}
