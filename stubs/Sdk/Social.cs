// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (sign-in, achievements, leaderboards): a local player, progress and scores kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Social forwards each call to Active, by default a StandInSocialPlatform whose player,
	/// achievements and best scores are static, so every instance shares them for the life of the
	/// process. Sign-in always succeeds at once. Progress and scores reported while signed out are
	/// dropped, and their callback gets false.
	/// </summary>
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
		void Authenticate(Action<bool, string> callback);
	}

	public interface IAchievementDescription
	{
		string id { get; }
		string title { get; }
	}

	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; }
		bool completed { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	/// <summary>The local player: signs in whenever asked.</summary>
	public class StandInLocalUser : ILocalUser
	{
		public string userName { get { return "Local Player"; } }
		public string id { get { return "local-player"; } }
		public bool authenticated { get; internal set; }

		public void Authenticate(Action<bool> callback)
		{
			Authenticate((ok, message) => callback?.Invoke(ok));
		}

		public void Authenticate(Action<bool, string> callback)
		{
			authenticated = true;
			Debug.Log("[Social] " + userName + " signed in");
			callback?.Invoke(true, null);
		}
	}

	/// <summary>An achievement as reported so far; it also serves as its own description.</summary>
	public class StandInAchievement : IAchievement, IAchievementDescription
	{
		public string id { get; internal set; }
		public string title { get { return id; } }
		public double percentCompleted { get; internal set; }
		public bool completed { get { return percentCompleted >= 100; } }
	}

	/// <summary>The platform Social uses by default: everything is kept in memory and logged.
	/// One device, one player: every platform object shares the same player, progress and scores.</summary>
	public class StandInSocialPlatform : ISocialPlatform
	{
		private static readonly StandInLocalUser user = new StandInLocalUser();
		private static readonly Dictionary<string, StandInAchievement> achievements = new Dictionary<string, StandInAchievement>();
		private static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

		public ILocalUser localUser { get { return user; } }

		public void SignOut()
		{
			user.authenticated = false;
			Debug.Log("[Social] " + user.userName + " signed out");
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (!SignedIn("progress of " + achievementID, callback)) return;
			StandInAchievement achievement;
			if (!achievements.TryGetValue(achievementID, out achievement)) {
				achievements[achievementID] = achievement = new StandInAchievement { id = achievementID };
			}
			achievement.percentCompleted = Math.Max(achievement.percentCompleted, progress);
			Debug.Log("[Social] achievement " + achievementID + " at " + achievement.percentCompleted + "%" + (achievement.completed ? " (completed)" : ""));
			callback?.Invoke(true);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!SignedIn("score " + score + " on " + board, callback)) return;
			long best;
			if (!bestScores.TryGetValue(board, out best) || score > best) {
				bestScores[board] = best = score;
			}
			Debug.Log("[Social] score " + score + " on " + board + ", best " + best);
			callback?.Invoke(true);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			Debug.Log("[Social] " + achievements.Count + " achievements loaded");
			callback(user.authenticated ? achievements.Values.ToArray<IAchievement>() : new IAchievement[0]);
		}

		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
		{
			// Unlike a real service, descriptions exist only for achievements already reported,
			// each titled with its id.
			callback(user.authenticated ? achievements.Values.ToArray<IAchievementDescription>() : new IAchievementDescription[0]);
		}

		/// <summary>
		/// Only logged, where Unity's platforms open a native screen.
		/// </summary>
		public void ShowAchievementsUI() { Debug.Log("[Social] achievements UI shown"); }

		public void ShowLeaderboardUI() { Debug.Log("[Social] leaderboard UI shown"); }

		private bool SignedIn(string what, Action<bool> callback)
		{
			if (user.authenticated) return true;
			Debug.Log("[Social] not signed in: " + what + " not reported");
			callback?.Invoke(false);
			return false;
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static ISocialPlatform Active { get; set; } = new StandInSocialPlatform();
		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
		public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { Active.LoadAchievementDescriptions(callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}
