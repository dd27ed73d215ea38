// Stand-in for the publishing SDK (ads): PublishingSDK.PublishingSDK. Its enums and IPublishingListener are the SDK's own files in src/PublishingSDK, compiled here.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PublishingSDK
{
	/// <summary>
	/// Ready once created, then reports the more-games status; every placement (and more games) is available
	/// unless NoAds; a rewarded ad displays, rewards and closes.
	/// Callbacks are queued and delivered on the next Update calls, on the game's frame, as the SDK does.
	/// </summary>
	public class PublishingSDK
	{
		/// <summary>Set by the start for --no-ads: no placement is ever available.</summary>
		public static bool NoAds;
		/// <summary>How long a rewarded ad plays, in unscaled seconds.</summary>
		public const float AdSeconds = 1f;

		private readonly IPublishingListener listener;
		private readonly List<Action> pending = new List<Action>();
		private string showing;
		private float closeAt;

		private PublishingSDK(IPublishingListener listener)
		{
			this.listener = listener;
		}

		public static PublishingSDK CreateInstance(string appKey, string version, GameLanguage language, bool isTesting, IPublishingListener listener)
		{
			Log("created, app " + version + ", language " + language + (isTesting ? ", testing" : ""));
			var sdk = new PublishingSDK(listener);
			sdk.pending.Add(listener.SDKReady);
			sdk.pending.Add(() => listener.MoreFreeGamesStatusChanged(NoAds ? MoreFreeGamesStatus.NOT_AVAILABLE : MoreFreeGamesStatus.AVAILABLE));
			return sdk;
		}

		public void Update()
		{
			if (showing != null && Time.unscaledTime >= closeAt) {
				string location = showing;
				showing = null;
				Log("rewarded ad finished at " + location);
				listener.AdReward(location);
				listener.AdWasClosed(location, AdType.INCENTIVIZED);
			}
			if (pending.Count == 0) {
				return;
			}
			var calls = pending.ToArray();
			pending.Clear();
			foreach (var call in calls) {
				call();
			}
		}

		public void CheckIncentivizedAdAvailable(string location)
		{
			var status = NoAds ? AdAvailableStatus.NOT_AVAILABLE : AdAvailableStatus.AVAILABLE;
			pending.Add(() => listener.ReceivedAdAvailableStatus(location, status));
		}

		public void ShowIncentivizedAd(string location)
		{
			if (NoAds || showing != null) {
				var reason = NoAds ? AdNotDisplayReason.NO_AD_AVAILABLE : AdNotDisplayReason.ALREADY_SHOWING;
				Log("rewarded ad not shown at " + location + ": " + reason);
				pending.Add(() => listener.AdWillNotDisplay(location, reason, AdType.INCENTIVIZED));
				return;
			}
			Log("rewarded ad shown at " + location);
			pending.Add(() => {
				showing = location;
				closeAt = Time.unscaledTime + AdSeconds;
				listener.AdWillDisplay(location, AdType.INCENTIVIZED);
			});
		}

		public void OnBackPressed() { Log("back pressed during the ad"); }

		public void SetGameLanguage(GameLanguage language) { Log("language " + language); }

		public void Pause() { Log("paused"); }

		public void Resume() { Log("resumed"); }

		public void Close() { Log("closed"); }

		public void SendPurchaseEvent(string id, PurchaseAction action, float price, string isoCurrency)
		{
			Log("purchase event " + action + " " + id + " " + price + " " + isoCurrency);
		}

		public void ShowMoreFreeGames() { Log("more free games shown"); }

		private static void Log(string message)
		{
			Debug.Log("[PublishingSDK] " + message);
		}
	}
}
