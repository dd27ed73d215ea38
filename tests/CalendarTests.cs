/*
 * Drives the game's start through Play and checks the daily reward calendar against the save.
 * Ready makes a first start that sets the first-run flag off, records the last reward index and
 * claim date, saves and quits. Later then starts again on the same data folder and captures the
 * screen after four seconds. Each test clicks through the calendar, reward and menu screens by
 * name and checks gold, reward index and claim date in the SaveService found through Services.
 * Tests that need several starts pass the data folder between Isolated.Run calls in
 * Isolated.Carried.
 */
using System;
using System.Linq;
using quarefen.core;
using telvivik.fluffyfall.calendar;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;
using UnityEngine.SceneManagement;
using Xunit;

namespace tests {
	/// <summary>The daily calendar (rewards: 20 G, Fluffy, 40 G, 60 G, Shiny, 100 G): shown before the main menu when due, claimed, cycling.</summary>
	public class CalendarTests {
		static SaveService Saves => Services.GetService<SaveService>();

		/// <summary>A first start up to the save, the first run marked over, the last claim set (index -1 and a day ago is a new save's); returns the data folder.</summary>
		static string Ready(int lastIndex, DateTime lastClaim, bool ownAllSkins = false) {
			Play first = Play.Consented("--no-ads");
			Saves.Global.content.FTUE = false;
			Saves.SaveGlobal(() => { });
			// The index is the last reward claimed; the tests expect the next one to be due,
			// wrapping from 5, the last of the six, back to 0.
			Saves.Save.SetRewardIndex(lastIndex);
			Saves.Save.UpdateLastClaimDate(lastClaim);
			if (ownAllSkins) {
				// Owning every skin leaves a fluffy day nothing new to give, which
				// AFluffyDayWithNoSkinLeftGivesOneHundredGold relies on.
				foreach (Skin skin in DataManager.Instance.Skins.skins) Saves.Save.AddSkin(skin, false, false);
			}
			Saves.SaveGame(ok => { });
			// The first start quits before its folder is handed on, so the later start loads only
			// what was saved.
			first.Do("quit");
			return first.DataDir;
		}

		/// <summary>A later start on the data folder, up to the calendar or the main menu.</summary>
		static Play Later(string dataDir, out string shown) {
			Play later = new Play(dataDir, "--no-ads");
			// The screen text lists each shown screen with its texts and buttons, one per line,
			// and the tests match parts of it with Contains.
			shown = later.Do("wait 4", "screen");
			return later;
		}

		[Fact]
		public void ANeverClaimedCalendarIsShownBeforeTheMainMenuAndAGoldDayAddsItsGold() => Isolated.Run(() => {
			// Index -1 claimed yesterday makes day 1, the 20 G reward, due.
			Play later = Later(Ready(-1, DateTime.Now.AddDays(-1)), out string calendar);
			// Carriage returns are dropped so the expected "\n" separators match whatever line
			// endings the screen dump uses.
			Assert.Contains("screen Calendar\n  text dayText: 1\n  text rewardText: 20 G\n  button claimButton", calendar.Replace("\r", ""));
			Assert.DoesNotContain("screen MainMenu", calendar);
			string reward = later.Do("click claimButton", "wait 3", "screen");
			Assert.Contains("button okButton", reward);
			Assert.Equal(20, Saves.Save.Gold);
			Assert.Equal(0, Saves.Save.LastRewardIndex);
			// Only the date part is compared, because the claim stores today's time of day.
			Assert.Equal(DateTime.Now.Date, Saves.Save.LastClaimDate.Date);
			string menu = later.Do("click okButton", "wait 1", "screen");
			Assert.Contains("screen MainMenu", menu);
			Assert.Contains("text gold: 20 G", menu);
			Assert.DoesNotContain("screen Calendar", menu);
			// Once claimed today, the calendar opened from the menu still shows day 1, but with
			// only a close button and no reward text or claim button.
			Assert.Contains("screen Calendar\n  text dayText: 1\n  button closeButton", later.Do("click calendarButton", "wait 1", "screen").Replace("\r", ""));
		});

		[Fact]
		public void TheCalendarSceneLoadedAndMergedIntoTheMenuHandsItsCallbacksTheMergedScene() => Isolated.Run(() => {
			// Index 0 claimed today leaves nothing due, so the start stops on the main menu and
			// opens no calendar of its own.
			Play later = Later(Ready(0, DateTime.Now), out string menu);
			Scene active = SceneManager.GetActiveScene(), merged = default(Scene), mergedWith = default(Scene);
			SceneStruct calendar = new SceneStruct { sceneName = "Calendar" };
			SceneLoader.LoadAndMerge(calendar, s => merged = s);
			later.Do("wait 0.1");
			SceneLoader.LoadAndMerge<RewardCalendarManager>(calendar, (manager, s) => mergedWith = s);
			later.Do("wait 0.1");
			// Both callbacks are expected to receive the scene that was active before the loads,
			// the one the calendar was merged into.
			Assert.Equal(new[] { active, active }, new[] { merged, mergedWith });
			// Two managers are expected because the calendar scene was loaded twice. The count
			// uses Unity's object-to-bool conversion, which is true only where the component
			// exists.
			Assert.Equal(2, merged.GetRootGameObjects().Count(g => g.GetComponent<RewardCalendarManager>()));
		});

		[Fact]
		public void AFluffyDayGivesARandomNewSkinRevealedThenTheMainMenu() => Isolated.Run(() => {
			// Two days have passed since index 0 was claimed, but day 2 is due, not day 3: the
			// reward advances one step per claim, not one per day.
			Play later = Later(Ready(0, DateTime.Now.AddDays(-2)), out string calendar);
			Assert.Contains("text dayText: 2\n  text rewardText: Get a new fluffy", calendar.Replace("\r", ""));
			string reveal = later.Do("click claimButton", "wait 1", "screen");
			// Array.Find returns null when no owned skin's name appears in the reveal, so the
			// NotNull check catches a missing reveal.
			Skin won = Array.Find(DataManager.Instance.Skins.skins.ToArray(), s => s.IsOwned && reveal.Contains("text skinName: " + s.name));
			Assert.NotNull(won);
			Assert.False(won.IsShiny);
			Assert.Contains("screen TurnaroundScreen", reveal);
			Assert.Equal(1, Saves.Save.LastRewardIndex);
			// A fluffy day adds no gold.
			Assert.Equal(0, Saves.Save.Gold);
			Assert.Contains("screen MainMenu", later.Do("click okButton", "wait 1", "screen"));
		});

		[Fact]
		public void AShinyDayGivesAShinySkin() => Isolated.Run(() => {
			// Index 3 claimed yesterday makes day 5, the Shiny reward, due.
			Play later = Later(Ready(3, DateTime.Now.AddDays(-1)), out string calendar);
			Assert.Contains("text dayText: 5", calendar);
			string reveal = later.Do("click claimButton", "wait 1", "screen");
			Skin won = Array.Find(DataManager.Instance.Skins.skins.ToArray(), s => reveal.Contains("text skinName: " + s.name));
			Assert.True(won.IsOwned && won.IsShiny);
			Assert.Contains("TURNAROUND SCREEN :: SHOW " + won.name + " NEW True SHINY True", later.Log);
		});

		[Fact]
		public void AFluffyDayWithNoSkinLeftGivesOneHundredGold() => Isolated.Run(() => {
			Play later = Later(Ready(0, DateTime.Now.AddDays(-1), true), out string calendar);
			// Day 2 is due, but with every skin owned the calendar shows 100 G instead of a new
			// fluffy.
			Assert.Contains("text rewardText: 100 G", calendar);
			later.Do("click claimButton", "wait 3", "click okButton", "wait 1");
			Assert.Equal(100, Saves.Save.Gold);
		});

		[Fact]
		public void ASecondStartTheSameDayShowsNoCalendarAndTheNextDayTheNextRewardCycling() {
			Isolated.Run(() => {
				// Index 5 is the last reward, so the cycle wraps to day 1 and 20 G.
				Play later = Later(Ready(5, DateTime.Now.AddDays(-1)), out string calendar);
				Assert.Contains("text dayText: 1\n  text rewardText: 20 G", calendar.Replace("\r", ""));
				later.Do("click claimButton", "wait 3", "click okButton", "wait 1", "quit");
				Isolated.Carried = later.DataDir;
			});
			Isolated.Run(() => {
				Play again = Later(Isolated.Carried, out string menu);
				Assert.Contains("screen MainMenu", menu);
				Assert.DoesNotContain("screen Calendar", menu);
				// The same-day start writes no calendar reward service log lines.
				Assert.DoesNotContain("CALENDAR REWARD SERVICE", again.Log);
				// Back-dating the claim to yesterday and saving makes a reward due again on the
				// next start.
				Saves.Save.UpdateLastClaimDate(DateTime.Now.AddDays(-1));
				Saves.SaveGame(ok => { });
				again.Do("quit");
			});
			Isolated.Run(() => {
				Later(Isolated.Carried, out string calendar);
				// After day 1 was claimed, day 2 comes next.
				Assert.Contains("text dayText: 2\n  text rewardText: Get a new fluffy", calendar.Replace("\r", ""));
			});
		}

		[Fact]
		public void TheMainMenuCalendarButtonOpensTheCalendarWithNoRewardDue() => Isolated.Run(() => {
			// Index 2 claimed today: the menu is shown first, and the calendar opened by hand
			// shows day 3 with only a close button.
			Play later = Later(Ready(2, DateTime.Now), out string menu);
			Assert.Contains("screen MainMenu", menu);
			string calendar = later.Do("click calendarButton", "wait 1", "screen");
			Assert.Contains("screen Calendar\n  text dayText: 3\n  button closeButton", calendar.Replace("\r", ""));
			Assert.DoesNotContain("screen MainMenu", calendar);
			string back = later.Do("click closeButton", "wait 1", "screen");
			Assert.Contains("screen MainMenu", back);
			Assert.DoesNotContain("screen Calendar", back);
		});
	}
}
