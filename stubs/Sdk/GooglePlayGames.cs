// Stand-in for Google Play Games (GooglePlayGames): the platform is the local social stand-in, with sign-out.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	/// <summary>Positive values are successes, others failures.</summary>
	public enum ResponseStatus
	{
		Success = 1,
		SuccessWithStale = 2,
		LicenseCheckFailed = -1,
		InternalError = -2,
		NotAuthorized = -3,
		VersionUpdateRequired = -4,
		Timeout = -5
	}

	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : StandInSocialPlatform
	{
		public static bool DebugLogEnabled;
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
		{
			Debug.Log("[PlayGames] configured");
		}

		/// <summary>Makes this platform the one Social uses.</summary>
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			Debug.Log("[PlayGames] activated");
			return Instance;
		}
	}
}
