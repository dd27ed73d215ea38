using System;
using UnityEngine;

namespace telvivik.fluffyfall.data
{
	/// <summary>
	/// Data kept for the device rather than for the game save: first-run progress, consents,
	/// sign-in refusal and the settings.
	/// </summary>
	[CreateAssetMenu(menuName = "Data/Global data")]
	public class GlobalData : ScriptableObject
	{
		/// <summary>
		/// First-run steps, in order; Intro is 0.
		/// </summary>
		public enum FTUEStep
		{
			Intro,
			DailyRewardCollected,
			Completed
		}

		public Content content = new Content();

		/// <summary>
		/// Copies the content of another GlobalData, settings included, so the source is never
		/// edited through this one. The global data holds no purchase, so keepIAP keeps nothing.
		/// </summary>
		public void CopyContent(GlobalData globalData, bool keepIAP)
		{
			Content source = globalData.content;
			content = new Content()
			{
				FTUE = source.FTUE,
				FTUEStep = source.FTUEStep,
				authenticationRefused = source.authenticationRefused,
				isEULAAccepted = source.isEULAAccepted,
				isGDPRAccepted = source.isGDPRAccepted,
				firstMissionCollected = source.firstMissionCollected,
				settings = new Settings()
				{
					language = source.settings.language,
					FxLevel = source.settings.FxLevel,
					MusicLevel = source.settings.MusicLevel,
					ControlType = source.settings.ControlType,
					NotificationActivated = source.settings.NotificationActivated
				}
			};
		}

		[Serializable]
		public class Content
		{
			[Header("First run")]
			public bool FTUE = true;
			public FTUEStep FTUEStep;
			public bool firstMissionCollected;

			[Header("User")]
			public bool authenticationRefused;
			public bool isEULAAccepted;
			public bool isGDPRAccepted;

			[Header("Settings")]
			public Settings settings = new Settings();
		}
	}
}
