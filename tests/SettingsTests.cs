/*
 * Checks the settings screen and other menu-wide behavior on later starts. FirstStart runs a
 * consented first start in its own Isolated.Run, marks the first run over, saves, quits and hands
 * its data folder on through Isolated.Carried. Menu then starts on that folder and waits for the
 * main menu. A test that needs a further start, as the settings one does, runs another
 * Isolated.Run on the same folder, so saved values are read back from disk. Assertions read the
 * audio mixer's parameters, the settings in the global save, the screen dump and the log.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using host;
using quarefen.core;
using quarefen.core.remote;
using telvivik.fluffyfall.ads;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.gatcha;
using telvivik.fluffyfall.intro;
using telvivik.fluffyfall.rainbowday;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;
using UnityEngine;
using UnityEngine.Audio;
using VoxelBusters.NativePlugins;
using Xunit;

namespace tests {
	/// <summary>The settings screen, the reset, the back key on stacked dialogs, the app going to the background and back, the rainbow day, the music and the buttons' sounds.</summary>
	public class SettingsTests {
		static SaveService Saves => Services.GetService<SaveService>();
		static Settings Current => Saves.Global.content.settings;
		static AudioMixer Mixer => AudioManager.Instance.MusicAudioMixerGroup.audioMixer;

		/// <summary>
		/// Fails the test when the mixer has no such exposed parameter, instead of returning a
		/// default.
		/// </summary>
		static float Volume(string parameter) {
			Assert.True(Mixer.GetFloat(parameter, out float value));
			return value;
		}

		/// <summary>A first start (consent, the first run marked over, today's calendar reward claimed), its data folder carried to the next run.</summary>
		static void FirstStart() {
			Play first = Play.Consented("--no-ads");
			Play.FirstRunOver();
			Saves.SaveGame(ok => { });
			first.Do("quit");
			// The next Isolated.Run reaches this folder through Menu, so the saves written here
			// carry over.
			Isolated.Carried = first.DataDir;
		}

		/// <summary>A later start on the carried data folder, on the main menu.</summary>
		static Play Menu(params string[] args) {
			Play play = new Play(Isolated.Carried, args);
			play.Do("wait 4");
			return play;
		}

		[Fact]
		public void LevelsControlsNotificationsAndLanguageAreSavedOnLeavingAndHoldAfterANewStart() {
			Isolated.Run(FirstStart);
			Isolated.Run(() => {
				Play play = Menu("--no-ads");
				// Music starts at 0 on its default level.
				Assert.Equal(0f, Volume("MusicVolume"));
				// One fx click ends on off and two music clicks end on low; one click each moves
				// controls, notifications and language off their defaults.
				play.Do("click settingsButton", "wait 1", "click fxButton", "click musicButton", "click musicButton", "click controlsButton",
					"click notificationButton", "click languageButton");
				Assert.Equal(new object[] { Settings.SoundLevel.off, Settings.SoundLevel.low, Settings.Control.joystick, Settings.Notifications.Off, Settings.Language.fre },
					new object[] { Current.FxLevel, Current.MusicLevel, Current.ControlType, Current.NotificationActivated, Current.language });
				// The mixer takes off as -80 and low as -40.
				Assert.Equal(new[] { -80f, -40f }, new[] { Volume("FxVolume"), Volume("MusicVolume") });
				string dialog = play.Do("click resetButton", "wait 1", "screen");
				// The reset dialog already speaks French, so the language change applies at once.
				Assert.Contains("text dialogMessageText: Effacer toute votre progression ?", dialog);
				Assert.Contains("text dialogCancelText: Annuler", dialog);
				// Settings reach the global save only on leaving the screen, not on each click.
				Assert.DoesNotContain("GLOBAL SAVED ON SETTINGS EXIT", play.Log);
				Assert.Contains("GLOBAL SAVED ON SETTINGS EXIT", play.Do("click dialogCancel", "wait 1", "click backButton", "wait 1"));
				play.Do("quit");
			});
			// A fresh start on the same folder must read every changed setting back, including the
			// French translation table.
			Isolated.Run(() => {
				Play play = Menu("--no-ads");
				Assert.Equal(Settings.Language.fre, Current.language);
				Assert.Equal("Annuler", DataManager.Instance.Translation["CANCEL"]);
				Assert.Equal(-80f, Volume("FxVolume"));
				Assert.Equal(-40f, Volume("MusicVolume"));
				Assert.Equal(Settings.Control.joystick, Current.ControlType);
				Assert.Equal(Settings.Notifications.Off, Current.NotificationActivated);
			});
		}

		[Fact]
		public void SignInAndOutLinksCreditsAndBack() {
			Isolated.Run(FirstStart);
			Isolated.Run(() => {
				Play play = Menu("--no-ads");
				string signedIn = play.Do("click settingsButton", "wait 1", "screen");
				// While signed in, the sign-out, achievements and leaderboard buttons show and the
				// sign-in button does not; signing out swaps them.
				foreach (string button in new[] { "googlePlayGamesSignOutButton", "achievementsButton", "leaderboardButton" }) Assert.Contains("button " + button, signedIn);
				Assert.DoesNotContain("button googlePlayGamesButton", signedIn);
				string signedOut = play.Do("click googlePlayGamesSignOutButton", "screen");
				Assert.False(Social.localUser.authenticated);
				Assert.Contains("button googlePlayGamesButton", signedOut);
				Assert.DoesNotContain("button achievementsButton", signedOut);
				Assert.DoesNotContain("button leaderboardButton", signedOut);
				// Signing in again brings back the achievements and leaderboard buttons, and their
				// clicks are logged.
				string shown = play.Do("click googlePlayGamesButton", "click achievementsButton", "click leaderboardButton");
				Assert.True(Social.localUser.authenticated);
				Assert.Contains("[Social] achievements UI shown", shown);
				Assert.Contains("[Social] leaderboard UI shown", shown);
				// The four clicks must open exactly these three pages, in this order.
				string links = play.Do("click twitter", "click facebook", "wait 0.6", "click facebook", "wait 0.6", "click cyveTra");
				Assert.Equal(new[] { "game-feed", "game-page", "publisher-page" },
					Regex.Matches(links, @"Application.OpenURL: https://social.example/(\S+)").Select(m => m.Groups[1].Value).ToArray());
				// Credits replace the settings buttons; its back returns to settings, and a second
				// back returns to the menu.
				string credits = play.Do("click creditsButton", "screen");
				Assert.Contains("button backButton", credits);
				Assert.DoesNotContain("button fxButton", credits);
				Assert.Contains("button fxButton", play.Do("click backButton", "screen"));
				string menu = play.Do("click backButton", "wait 1", "screen");
				Assert.DoesNotContain("screen SettingsMenu", menu);
				Assert.Contains("button playButton", menu);
			});
		}

		[Fact]
		public void ResetAfterTheConfirmationRestoresTheDefaultsAndStartsTheFirstRunAgain() {
			Isolated.Run(FirstStart);
			Isolated.Run(() => {
				Play play = Menu("--no-ads");
				// Gold is added straight to the save to show that a cancelled reset keeps it and a
				// confirmed one clears it.
				Saves.Save.AddGold(50);
				play.Do("click settingsButton", "wait 1", "click musicButton", "click resetButton", "wait 1", "click dialogCancel", "wait 1");
				Assert.Equal(50, Saves.Save.Gold);
				// Confirming saves both global and game data, clears gold, turns the first-time
				// flow back on at its intro step and restores the music level changed just before.
				string reset = play.Do("click resetButton", "wait 1", "click dialogOk", "wait 1");
				Assert.Contains("SAVE SERVICE :: SAVE GLOBAL DATA", reset);
				Assert.Contains("SAVE SERVICES :: SAVE GAME", reset);
				Assert.Equal(0, Saves.Save.Gold);
				Assert.True(Saves.Global.content.FTUE);
				Assert.Equal(GlobalData.FTUEStep.Intro, Saves.Global.content.FTUEStep);
				Assert.Equal(Settings.SoundLevel.high, Current.MusicLevel);
				// The application then enters its FTUE state, shows the intro and moves on to the
				// game state within a few seconds.
				Assert.Contains("APPLICATIONMANAGER :: ENTER STATE FTUE", reset);
				play.Do("wait 1");
				Assert.NotNull(UnityEngine.Object.FindObjectOfType<IntroController>());
				Assert.Contains("APPLICATIONMANAGER :: ENTER STATE Game", play.Do("wait 4"));
			});
		}

		[Fact]
		public void TheBackKeyAnswersOnlyTheTopDialog() {
			Isolated.Run(FirstStart);
			Isolated.Run(() => {
				Play play = Menu("--no-ads");
				// The expected quit text is taken from the live translation table, so it holds in
				// any language.
				string quit = "text dialogMessageText: " + DataManager.Instance.Translation["QUIT GAME"];
				Assert.Contains(quit, play.Do("key Escape", "wait 1", "screen"));
				bool answered = false;
				// A second popup is stacked on the quit dialog; the first Escape must answer only
				// this one, running its callback and leaving the quit dialog up.
				telvivik.fluffyfall.ui.UIManager.Instance.Popup.DisplayPopup("Second", "OK", () => answered = true);
				string left = play.Do("wait 1", "key Escape", "wait 1", "screen");
				Assert.True(answered);
				Assert.DoesNotContain("text dialogMessageText: Second", left);
				Assert.Contains(quit, left);
				// A third Escape then answers the quit dialog.
				Assert.DoesNotContain(quit, play.Do("key Escape", "wait 1", "screen"));
			});
		}

		[Fact]
		public void PauseSchedulesTheRewardNotificationsReportsAndSavesResumeClearsThemQuitSaves() {
			Isolated.Run(FirstStart);
			Isolated.Run(() => {
				Play play = Menu("--no-ads");
				NotificationService notifications = NPBinding.NotificationService;
				// An application suspend schedules three daily-reward notifications in the future,
				// reports the session of about four seconds and saves.
				string paused = play.Do("pause");
				Assert.Equal(new[] { "DailyReward", "DailyReward+1", "DailyReward+4" }, notifications.Scheduled.Values.Select(n => (string)n.UserInfo["target"]).ToArray());
				Assert.True(notifications.Scheduled.Values.First().FireDate > DateTime.Now);
				Assert.Matches(@"\[Analytics\] Session \{Session time=4\.", paused);
				Assert.Contains("SAVED GAME ON  APPLICATION SUSPEND : True", paused);
				play.Do("resume");
				Assert.Empty(notifications.Scheduled);
				// Resuming clears the schedule; with notifications turned off in settings, a later
				// suspend schedules none.
				play.Do("click settingsButton", "wait 1", "click notificationButton", "click backButton", "wait 1", "pause");
				Assert.Empty(notifications.Scheduled);
				Assert.Contains("SAVED GAME ON  APPLICATION SUSPEND : True", play.Do("resume", "quit"));
			});
		}

		[Fact]
		public void OnARainbowDayTheMenuShowsThePopupOnceTheGatchaCountsDownAndShiniesDouble() {
			Isolated.Run(FirstStart);
			Isolated.Run(() => {
				string remote = Path.Combine(Isolated.Carried, "remote.json");
				// Remote data lists today, in day/month/year form, as the only specific rainbow
				// day.
				File.WriteAllText(remote, "{\"SpecificRainbowDays\": {\"rainbowDays\": [\"" + DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "\"]}}");
				Play play = Menu("--no-ads", "--remote", remote);
				string menu = play.Do("screen");
				Assert.Contains("text rainbowMessage: It's rainbow day", menu);
				// The popup is flagged as shown in the save, and going to settings and back does
				// not show it again.
				Assert.True(Saves.Save.RateUpDayPopupDisplayed());
				Assert.DoesNotContain("rainbowMessage", play.Do("click dialogOk", "wait 1", "click settingsButton", "wait 1", "click backButton", "wait 2", "screen"));

				Saves.Save.AddGold(100);
				// At 0.5, a chance doubled on a rainbow day reaches 1, so the drawn skin is
				// expected to be shiny.
				DataManager.Instance.Skins.shinyProbability = 0.5f;
				string first = play.Do("click gatchaButton", "wait 2", "screen"), later = play.Do("wait 3", "screen");
				Func<string, TimeSpan> left = s => TimeSpan.Parse(Regex.Match(s, @"text rainbowText: Rainbow day ends in (\S+)").Groups[1].Value);
				// Two readings 3 seconds apart must differ by exactly 3 seconds, so the countdown
				// follows the clock.
				Assert.Equal(TimeSpan.FromSeconds(3), left(first) - left(later));
				play.Do("press rainbowPushButton", "wait 6", "release", "wait 2", "click glassButton", "wait 1");
				Assert.True(((Skin)SceneKit.Get(UnityEngine.Object.FindObjectOfType<GatchaMenuManager>(), "wonSkin")).IsShiny);

				RainbowDaysRemoteData data = RemoteModels.GetRemoteModel<RainbowDaysRemoteData>();
				data.SpecificRainbowDays = "{}";
				// The rule fires at midnight on the weekday three days ahead; if today is Monday
				// it names Thursday, so the next rainbow day is three days off and today is not
				// one.
				data.RainbowCrontab = "0 0 * * " + (int)DateTime.Now.AddDays(3).DayOfWeek;
				Assert.Equal(DateTime.Now.Date.AddDays(3), RainbowDayManager.Instance.NextRainbowDay);
				Assert.False(RainbowDayManager.Instance.IsRainbowDay);
				// A noon rule, the day after its rainbow day: the next one is a week later.
				data.RainbowCrontab = "0 12 * * " + (int)DateTime.Now.AddDays(-1).DayOfWeek;
				Assert.Equal(DateTime.Now.Date.AddDays(6), RainbowDayManager.Instance.NextRainbowDay);
			});
		}

		[Fact]
		public void MusicFollowsMenuGameAndEndAndIsMutedDuringAnAdAndThePause() {
			Isolated.Run(FirstStart);
			Isolated.Run(() => {
				Play play = Menu();
				// The volume of one of the manager's audio sources, read by field name.
				Func<string, float> source = name => ((AudioSource)SceneKit.Get(AudioManager.Instance, name)).volume;
				Assert.Equal(AudioManager.GameStates.Main, AudioManager.Instance.CurrentState);
				// In each state exactly one of the menu, game and end sources plays at full
				// volume.
				Assert.Equal(new[] { 1f, 0f, 0f }, new[] { source("AudioSourceMenu"), source("AudioSourceGame"), source("AudioSourceEndGame") });
				play.Do("click playButton", "wait 3", "drag 10 0 0.1", "wait 1");
				Assert.Equal(AudioManager.GameStates.Game, AudioManager.Instance.CurrentState);
				Assert.Equal(new[] { 0f, 1f, 0f }, new[] { source("AudioSourceMenu"), source("AudioSourceGame"), source("AudioSourceEndGame") });
				// Game effects sit at 0 during play, drop to -80 while paused and come back after
				// unpausing.
				Assert.Equal(0f, Volume("GameFxVolume"));
				play.Do("click pauseButton", "wait 1");
				Assert.Equal(-80f, Volume("GameFxVolume"));
				play.Do("click unpauseButton", "wait 4");
				Assert.Equal(0f, Volume("GameFxVolume"));

				play.Do("drag 1500 0 0.3", "wait 6");
				Assert.Equal(AudioManager.GameStates.End, AudioManager.Instance.CurrentState);
				Assert.Equal(new[] { 0f, 0f, 1f }, new[] { source("AudioSourceMenu"), source("AudioSourceGame"), source("AudioSourceEndGame") });
				Assert.True(Volume("GameFxVolume") <= -80f);
				// A rewarded ad mutes music and effects at -80 while it shows; a second later both
				// are back at 0.
				AdsManager.Instance.ShowRewardedAd(ok => { }, AdsVideoEnum.endgame_earn_gold);
				play.Do("wait 0.5");
				Assert.Equal(new[] { -80f, -80f }, new[] { Volume("MusicVolume"), Volume("FxVolume") });
				play.Do("wait 1");
				Assert.Equal(new[] { 0f, 0f }, new[] { Volume("MusicVolume"), Volume("FxVolume") });
				play.Do("click backButton", "wait 3");
				Assert.Equal(AudioManager.GameStates.Main, AudioManager.Instance.CurrentState);
				Assert.Equal(new[] { 1f, 0f, 0f }, new[] { source("AudioSourceMenu"), source("AudioSourceGame"), source("AudioSourceEndGame") });
				// Back on the menu, game effects stay muted.
				Assert.Equal(-80f, Volume("GameFxVolume"));
			});
		}

		[Fact]
		public void TheAudioManagerReadBeforeItsAwakeStillOutlivesTheMenuLoad() {
			Isolated.Run(FirstStart);
			Isolated.Run(() => {
				Play play = new Play(Isolated.Carried, "--no-ads");
				// The Utils scene builder is wrapped so that AudioManager.Instance is read right
				// after that scene is built, before the menu loads.
				Action<UnityEngine.SceneManagement.Scene> utils = Engine.SceneBuilders["Utils"];
				AudioManager early = null;
				Engine.SceneBuilders["Utils"] = scene => { utils(scene); early = AudioManager.Instance; };
				play.Do("wait 4");
				Assert.NotNull(early);
				// Unity's bool conversion is false for a destroyed object, so the early instance
				// must have survived the menu load, and Assert.Same requires it to still be the
				// one in use.
				Assert.True(early);
				Assert.Same(early, AudioManager.Instance);
			});
		}

		[Fact]
		public void AMenuButtonAndAnEndScreenBigButtonPlayTheirClickAndRelease() {
			Isolated.Run(FirstStart);
			Isolated.Run(() => {
				Play play = Menu();
				Func<string, object> sound = name => SceneKit.Get(AudioManager.Instance, name);
				play.Do("click playButton", "wait 3", "drag 10 0 0.1", "wait 1", "drag 1500 0 0.3", "wait 6", "click mainBigButton");
				// The shared buttons source records each clip it plays: a small button's press and
				// release for play, then a big button's press and release on the end screen.
				Assert.Equal(new[] { sound("smallButtonIn"), sound("buttonOut"), sound("bigButtonIn"), sound("buttonOut") },
					((AudioSource)sound("buttonsSource")).played);
			});
		}
	}
}
