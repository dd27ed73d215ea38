/*
 * Splash process stages from InitData to Over; their underlying values follow declaration order.
 */
namespace telvivik.fluffyfall.splash
{
	public enum SplashProcessState
	{
		InitData,
		LegalStep,
		InitRemoteSettings,
		InitAds,
		InitFB,
		InitIAP,
		Authentication,
		LoadSave,
		Over
	}
}
