// Stand-in for the analytics SDKs (UnityEngine.Analytics, Firebase.Analytics): each event and its values are logged.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string values = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
			Debug.Log("[Analytics] " + customEventName + " {" + values + "}");
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature, bool usingIAPService)
		{
			Debug.Log("[Analytics] transaction " + productId + " " + amount + " " + currency + (receiptPurchaseData != null ? " with receipt" : ""));
			return AnalyticsResult.Ok;
		}
	}
}

namespace Firebase.Analytics
{
	/// <summary>An event parameter (the game only declares arrays of them).</summary>
	public class Parameter { }
}
