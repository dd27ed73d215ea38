using System;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using quarefen.core;
using telvivik.fluffyfall.loca;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;

namespace telvivik.fluffyfall.data
{
	/// <summary>
	/// Scene singleton kept across scenes: the skins configuration, the translated texts and the
	/// platform user (sign-in, leaderboard).
	/// </summary>
	public class DataManager : MonoBehaviour
	{
		public enum AuthError
		{
			NONE,
			AUTHENTICATION_FAILED
		}

		private static DataManager instance;

		[SerializeField]
		private FluffiesSkins skins;
		/// <summary>
		/// The best scores leaderboard of the platform.
		/// </summary>
		[SerializeField]
		private string leaderboardId = "leaderboard_best_score";

		private user.ApplicationUser applicationUser;

		public static DataManager Instance
		{
			get
			{
				if (!instance)
				{
					instance = FindObjectOfType<DataManager>();
					if (!instance)
					{
						Kilogger.Warn("There is no DataManager but one script is trying to access it");
					}
				}
				return instance;
			}
		}

		public FluffiesSkins Skins { get { return skins; } }

		public Translation Translation { get; private set; }

		public bool IsUserAuthenticated { get { return applicationUser != null && applicationUser.IsAuthenticated; } }

		public event Action OnUserSignedIn;
		public event Action OnUserSignedOut;

		private void Awake()
		{
			if (instance != null)
			{
				if (instance != this)
				{
					Destroy(this.gameObject);
				}
			}
			else
			{
				instance = this;
			}
			DontDestroyOnLoad(this.gameObject);
		}

		/// <summary>
		/// Texts stay in English until SetLanguage is called. Google Play Games becomes the social
		/// platform, which signs the user in and out.
		/// </summary>
		public void Init()
		{
			Kilogger.Info("DATA MANAGER :: INIT");
			Translation = new Translation();
			PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
			PlayGamesPlatform.Activate();
			applicationUser = new user.ApplicationUser();
		}

		#region USER
		public void AuthenticateUser(Action<bool, AuthError, string> callback)
		{
			Kilogger.Info("DATA MANAGER :: AUTHENTICATE USER");
			applicationUser.Authenticate(this, (success, message) =>
			{
				if (success)
				{
					OnUserSignedIn?.Invoke();
				}
				callback?.Invoke(success, success ? AuthError.NONE : AuthError.AUTHENTICATION_FAILED, message);
			});
		}

		/// <summary>
		/// Sign-in asked for by the player from a button.
		/// </summary>
		public void UserRequestedAuthentication(Action<bool, string> callback)
		{
			AuthenticateUser((success, error, message) => callback?.Invoke(success, message));
		}

		public void SignOutUser()
		{
			Kilogger.Info("DATA MANAGER :: SIGN OUT USER");
			PlayGamesPlatform.Instance.SignOut();
			OnUserSignedOut?.Invoke();
		}
		#endregion

		/// <summary>
		/// Keeps a new best score in the save and reports the score to the leaderboard when the
		/// user is signed in.
		/// </summary>
		public void StoreScore(float score)
		{
			var save = Services.GetService<SaveService>().Save;
			if ((int)score > save.BestScore)
			{
				save.BestScore = (int)score;
			}
			if (IsUserAuthenticated)
			{
				Social.ReportScore((long)score, leaderboardId, success =>
				{
					Kilogger.Info("DATA MANAGER :: SCORE REPORTED " + success);
				});
			}
		}
	}
}
