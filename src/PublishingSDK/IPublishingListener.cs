/*
 * Callbacks an implementer supplies to hear about SDK readiness, the ad display lifecycle,
 * rewards, banner expand and minimize, availability results, more-games status and errors. Ad and
 * availability callbacks identify the ad by a location string.
 */
namespace PublishingSDK
{
	public interface IPublishingListener
	{
		void SDKReady();

		void AdWillDisplay(string location, AdType adType);

		void AdWillNotDisplay(string location, AdNotDisplayReason reason, AdType adType);

		void AdWasClosed(string location, AdType adType);

		void AdReward(string location);

		void BannerWillExpand();

		void BannerWasMinimized();

		void ReceivedAdAvailableStatus(string location, AdAvailableStatus status);

		void MoreFreeGamesStatusChanged(MoreFreeGamesStatus status);

		void OnError(SDKErrorCode errorCode, string errorMessage);
	}
}
