/*
 * Checks startup paths by reading the state machines' log lines: the splash sequence around the
 * consent popup, the intro of a first start, a later start to the menu, and starts from a
 * notification. AfterFirstRun prepares a data folder with consent given and the first-time flow
 * switched off in the global save, optionally with today's calendar reward claimed. It returns the
 * folder so that new Play instances can start on it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using quarefen.core;
using telvivik.fluffyfall.intro;
using telvivik.fluffyfall.services.save;
using UnityEngine;
using Xunit;

namespace tests {
	/// <summary>The start: splash chain and consent, the first run's intro, a later start to the main menu and its more-games button, a start from a notification.</summary>
	public class StartUpTests {
		/// <summary>The states a machine entered, in order, from its log lines.</summary>
		static string[] States(string log, string machine) {
			// For lines "M :: ENTER STATE A" then "M :: ENTER STATE B" and machine M, it returns
			// A, B; other machines' lines are skipped.
			return Regex.Matches(log, machine + " :: ENTER STATE (\\w+)").Select(m => m.Groups[1].Value).ToArray();
		}

		[Fact]
		public void SplashWaitsForConsentThenRunsEachStateOnceAndSaves() => Isolated.Run(() => {
			Play play = new Play();
			string consent = play.Do("wait 8", "screen");
			Assert.Contains("screen ConsentPopup", consent);
			// Before consent the splash stops after its legal step; accepting runs the remaining
			// states, each once, and writes both save files.
			Assert.Equal(new[] { "InitData", "InitRemoteSettings", "LegalStep" }, States(play.Log, "SPLASHPROCESSNOCLOUD"));
			play.Do("click acceptButton", "wait 3");
			Assert.Equal(new[] { "InitData", "InitRemoteSettings", "LegalStep", "InitAds", "InitFB", "Authentication", "LoadSave", "InitIAP", "Over" },
				States(play.Log, "SPLASHPROCESSNOCLOUD"));
			Assert.True(File.Exists(Path.Combine(play.DataDir, "global_data.ff")));
			Assert.True(File.Exists(Path.Combine(play.DataDir, "save_data1_0_13.ff")));
			Assert.True(Services.GetService<SaveService>().Global.content.isEULAAccepted);
		});

		[Fact]
		public void FirstStartPlaysTheIntroThenStartsTheFirstRun() => Isolated.Run(() => {
			Play play = Play.Consented("--no-ads");
			// The first start ends in FTUE with the intro up; four seconds later it has moved to
			// Game and the intro is gone.
			Assert.Equal("FTUE", States(play.Log, "APPLICATIONMANAGER").Last());
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<IntroController>());
			play.Do("wait 4");
			Assert.Equal(new[] { "Startup", "Splash", "FTUE", "Game" }, States(play.Log, "APPLICATIONMANAGER"));
			Assert.Null(UnityEngine.Object.FindObjectOfType<IntroController>());
		});

		/// <summary>A first start on a new data folder, up to the save, then the first run marked over in the global save.</summary>
		static string AfterFirstRun(bool calendarClaimedToday) {
			Play first = Play.Consented("--no-ads");
			SaveService saves = Services.GetService<SaveService>();
			// The first-time flow is switched off directly in the global save, with no run played.
			saves.Global.content.FTUE = false;
			saves.SaveGlobal(() => { });
			if (calendarClaimedToday) {
				saves.Save.UpdateLastClaimDate(DateTime.Now);
				saves.SaveGame(ok => { });
			}
			first.Do("quit");
			return first.DataDir;
		}

		[Fact]
		public void LaterStartGoesThroughLoadingToTheMainMenu() => Isolated.Run(() => {
			Play later = new Play(AfterFirstRun(true), "--no-ads");
			string menu = later.Do("wait 4", "screen");
			// With FTUE off, the application goes through Loading instead and shows no consent
			// popup.
			Assert.Equal(new[] { "Startup", "Splash", "Loading", "Main" }, States(later.Log, "APPLICATIONMANAGER"));
			Assert.DoesNotContain("ConsentPopup", menu);
			foreach (string button in new[] { "playButton", "galleryButton", "settingsButton", "gatchaButton", "calendarButton" }) {
				Assert.Contains("button " + button, menu);
			}
			Assert.Contains("text gold: 0 G", menu);
			// --no-ads hides the more-games button.
			Assert.DoesNotContain("ClassicMoreGamesButton", menu);
			var fluffy = UnityEngine.Object.FindObjectOfType<telvivik.fluffyfall.world.FluffyWorldController>();
			Assert.Equal(Services.GetService<SaveService>().Save.Skin, fluffy.Appearance.Skin);
			SphereCollider body = fluffy.GetComponent<SphereCollider>();
			float largest = 0f;
			// The collider's radius is sampled over 300 engine steps, and its peak must equal the
			// creature's jump force.
			for (int i = 0; i < 300; i++) {
				Engine.Step();
				largest = Math.Max(largest, body.radius);
			}
			Assert.Equal(fluffy.GetComponent<FluffyMainBehavior>().JumpForce, largest);
		});

		[Fact]
		public void AStartFromATappedNotificationIsReportedWithItsTarget() => Isolated.Run(() => {
			string data = AfterFirstRun(true);
			// A start with a known notification target is reported to analytics, an unknown target
			// is logged as such, and a plain start reports none.
			Play tapped = new Play(data, "--no-ads", "--notification", "DailyReward+1");
			Assert.Contains("screen MainMenu", tapped.Do("wait 4", "screen"));
			Assert.Contains("STARTED FROM NOTIFICATION", tapped.Log);
			Assert.Contains("[Analytics] Notification {Notification type=DailyReward+1}", tapped.Log);
			Play other = new Play(data, "--no-ads", "--notification", "Other");
			other.Do("wait 1");
			Assert.Contains("unknown target : Other", other.Log);
			Play plain = new Play(data, "--no-ads");
			plain.Do("wait 1");
			Assert.DoesNotContain("[Analytics] Notification", plain.Log);
		});

		[Fact]
		public void WithAdsTheMainMenuShowsMoreGamesAndOpensThem() {
			// The data folder is prepared in one Isolated.Run and used in the next, where leaving
			// out --no-ads lets the more-games button show.
			Isolated.Run(() => Isolated.Carried = AfterFirstRun(true));
			Isolated.Run(() => {
				Play later = new Play(Isolated.Carried);
				Assert.Contains("button ClassicMoreGamesButton", later.Do("wait 4", "screen"));
				Assert.Contains("[PublishingSDK] more free games shown", later.Do("click ClassicMoreGamesButton"));
			});
		}
	}
}
