/*
 * Purchase action codes with explicit, non-sequential underlying values, so int casts yield those
 * exact numbers.
 */
namespace PublishingSDK
{
	public enum PurchaseAction
	{
		NEW_PURCHASE = 124735,
		REDEEM = 243271,
		RENEW_SUBSCRIPTION = 247246,
		RESTORE = 124736,
		SUBSCRIBE = 240959
	}
}
