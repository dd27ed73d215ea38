/*
 * Three ad kinds, passed with the location in the display, not-display and closed callbacks.
 */
namespace PublishingSDK
{
	public enum AdType
	{
		BANNER,
		INTERSTITIAL,
		INCENTIVIZED
	}
}
