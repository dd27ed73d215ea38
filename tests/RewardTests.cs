/*
 * Checks the rewards that follow a run and the main menu's own rewards by driving a started game.
 * Most tests use two isolated runs. The first calls Install: a first start whose save is brought
 * to the state the first-run path leaves, written, and whose folder is handed on through
 * Isolated.Carried. The second run starts Later on that folder. Run plays one fall and returns the
 * end screen, closing the best-score overlay when it appears. Seed fixes Unity's random state so
 * the next wheel spin lands on a chosen kind of slot, and the returned slot's value predicts the
 * gold.
 */
using System;
using System.IO;
using System.Linq;
using host;
using quarefen.core;
using quarefen.talvetia.commons;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.gatcha;
using telvivik.fluffyfall.luckcards;
using telvivik.fluffyfall.luckyspin;
using telvivik.fluffyfall.missions;
using telvivik.fluffyfall.reward;
using telvivik.fluffyfall.services.save;
using MissionSave = telvivik.fluffyfall.services.save.v1_0_13.MissionSave;
using RewardSave = telvivik.fluffyfall.services.save.v1_0_13.RewardSave;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace tests {
	/// <summary>The end screen's and the main menu's rewards: missions, achievements, the daily lucky spin, the lucky cards, the first-run spin.</summary>
	public class RewardTests {
		/// <summary>
		/// Looked up on each access, so it returns the service registered by the current start.
		/// </summary>
		static SaveService Saves => Services.GetService<SaveService>();
		static MissionsAndAchievementsManager Missions => MissionsAndAchievementsManager.Instance;

		/// <summary>A first start left as the first-run path leaves it (first run over, first spin taken, calendar claimed
		/// today), with the save changed by `prepare`; its data folder is carried to the next isolated run.</summary>
		static void Install(Action prepare = null) {
			Play first = Play.Consented("--no-ads");
			// Both the FTUE flag and its step are set to done and the global data is written. The
			// claim date keeps the calendar from being offered.
			Saves.Global.content.FTUE = false;
			Saves.Global.content.FTUEStep = GlobalData.FTUEStep.Completed;
			Saves.SaveGlobal(() => { });
			Saves.Save.UpdateLastClaimDate(DateTime.Now);
			// prepare edits the in-memory save before SaveGame writes it, so its changes reach the
			// later start.
			prepare?.Invoke();
			Saves.SaveGame(ok => { });
			first.Do("quit");
			// Carried is stored as AppDomain data, which is shared across load contexts, so the
			// next isolated run can read the folder.
			Isolated.Carried = first.DataDir;
		}

		/// <summary>The "DAILY" reward due: its last use was a day ago.</summary>
		static void DailyDue() {
			// A last date one UTC day back makes the reward due again on the next start.
			Saves.Save.SetRewardSave(new RewardSave { rewardId = "6f1d9a2c-daily", iteration = 1, lastDateBinary = DateTime.UtcNow.AddDays(-1).ToBinary() });
		}

		/// <summary>A later start on the carried data folder, on the main menu.</summary>
		static Play Later(params string[] args) {
			// Carried must already hold a folder, so an Install run has to come before this one.
			Play play = new Play(Isolated.Carried, args);
			play.Do("wait 4");
			return play;
		}

		/// <summary>A run: the creature falls a few seconds, then leaves its tube; prints the end screen once the best-score
		/// overlay (if the run beat it) is closed.</summary>
		static string Run(Play play, float seconds = 3f) {
			// The short drag starts the fall; after the given seconds, the long 1500 drag sends
			// the creature out of its tube and the end screen follows.
			string end = play.Do("drag 10 0 0.1", "wait " + seconds, "drag 1500 0 0.3", "wait 3", "screen");
			// The overlay is closed only when this run beat the best score.
			return end.Contains("screen BestScoreOverlay") ? play.Do("click okButton", "wait 1", "screen") : end;
		}

		/// <summary>Seeds the wheel so that the next spin stops on a slot that gives (or not) a free gatcha; returns that slot.</summary>
		static SpinReward Seed(bool gatcha) {
			// Read from the scene's LuckySpinManager, so the wheel must already be loaded.
			var slots = (System.Collections.Generic.List<SpinReward>)SceneKit.Get(UnityEngine.Object.FindObjectOfType<LuckySpinManager>(), "rewards");
			// Tries seeds 0, 1, 2 and so on until the resulting slot matches whether a gatcha slot
			// is wanted.
			for (int seed = 0; ; seed++) {
				UnityEngine.Random.InitState(seed);
				// A draw r in 0..359 becomes the angle (360 - r) % 360, and each 45 degrees is one
				// slot, giving indexes 0 to 7. For example, r = 100 gives 260, which is slot 5.
				SpinReward slot = slots[((360 - UnityEngine.Random.Range(0, 360)) % 360) / 45];
				if ((slot == SpinReward.gatcha) == gatcha) {
					// The seed is reset so the spin's own draw repeats the one just tested.
					UnityEngine.Random.InitState(seed);
					return slot;
				}
			}
		}

		[Fact]
		public void MissionIsSetUpShownCountedAndPaysFiftyGoldThenANewOneComesAfterTheWait() {
			Isolated.Run(() => Install());
			Isolated.Run(() => {
				Play play = Later("--no-ads");
				play.Do("click playButton", "wait 3");
				Assert.False(Missions.IsMissionActive);
				// The first end screen after Install sets up a mission, shown as a
				// not-interactable button with 0 progress.
				string unlocked = Run(play);
				Assert.True(Missions.IsMissionActive);
				int objective = (int)Missions.Objective;
				Assert.Contains("button mainMissionBigButton (not interactable)", unlocked);
				Assert.Contains("text subText: 0 / " + objective, unlocked);

				// The mission text with the objective put in its placeholder, as the next start
				// screen shows it.
				string text = DataManager.Instance.Translation.GetTranslation(Missions.CurrentMission.text, objective.ToString());
				Assert.Contains("text missionText: " + text, play.Do("click playAgainButton", "wait 1", "screen"));
				// After 1.2 s of falling, progress is at least 1 but still short of the objective,
				// and the in-game counter shows it cut to an int.
				string counting = play.Do("drag 10 0 0.1", "wait 1.2", "screen");
				Assert.InRange(Missions.Progession, 1f, objective - 0.01f);
				Assert.Contains("text ingameProgressText: " + (int)Missions.Progession, counting);
				Assert.Contains("text ingameObjectiveText: /" + objective, counting);
				// Two more seconds of falling complete the mission before the creature leaves its
				// tube.
				string complete = play.Do("wait 2", "drag 1500 0 0.3", "wait 3", "screen");
				if (complete.Contains("screen BestScoreOverlay")) complete = play.Do("click okButton", "wait 1", "screen");
				Assert.True(Missions.IsComplete);
				Assert.Contains("text mainText: Mission complete", complete);

				int gold = Saves.Save.Gold;
				string won = play.Do("click mainBigButton", "wait 1", "screen");
				// The mission pays 50, and without the remote flag there is no double button; the
				// next test shows the opposite.
				Assert.Contains("text goldText: 50 g", won);
				Assert.DoesNotContain("button doubleButton", won);
				string next = play.Do("click okButton", "wait 2", "screen");
				Assert.Equal(gold + 50, Saves.Save.Gold);
				Assert.Contains("GAME SAVED AFTER MISSION REWARDED", play.Log);
				Assert.False(Missions.IsMissionActive);
				// Right after the reward the next mission waits three hours, so the timer reads
				// 2:59.
				Assert.Contains("text mainText: New mission\n  text subText: Available in 2:59:", next.Replace("\r", ""));

				// Three hours go by: the next end screen draws a new mission.
				MissionSave save = (MissionSave)SceneKit.Get(Missions, "missionSave");
				// Backdating the last reward by three hours ends the wait. The save is written
				// back with Set so the manager holds the changed value.
				save.lastRewardTime = DateTime.UtcNow.AddHours(-3).ToBinary();
				SceneKit.Set(Missions, "missionSave", save);
				play.Do("click playAgainButton", "wait 1");
				string again = Run(play);
				Assert.True(Missions.IsMissionActive);
				Assert.Contains("text subText: 0 / " + (int)Missions.Objective, again);
			});
		}

		[Fact]
		public void MissionRewardIsDoubledByAnAdAndANewMissionComesAtOnceThroughAnAd() {
			// A mission is drawn and applied before the save is written, so the later start begins
			// with one active.
			Isolated.Run(() => Install(() => { Missions.NewMission(); Missions.ApplyChanges(); }));
			Isolated.Run(() => {
				// A remote config file turns on CanDoubleMissionReward. There is no --no-ads, so
				// the doubling and new-mission ads can play.
				string remote = Path.Combine(Path.GetTempPath(), "missions-" + Guid.NewGuid().ToString("N") + ".json");
				File.WriteAllText(remote, "{\"CanDoubleMissionReward\": true}");
				Play play = Later("--remote", remote);
				play.Do("click playButton", "wait 3");
				// A 5 s fall is enough to complete the installed mission.
				Assert.Contains("text mainText: Mission complete", Run(play, 5f));
				int gold = Saves.Save.Gold;
				Assert.Contains("button doubleButton", play.Do("click mainBigButton", "wait 1", "screen"));
				string doubled = play.Do("click doubleButton", "wait 2", "screen");
				// The double adds another 50, so 50 becomes 100 over the gold held before.
				Assert.Equal(gold + 100, Saves.Save.Gold);
				Assert.Contains("text goldText: 100 g", doubled);
				string offer = play.Do("click okButton", "wait 1", "screen");
				// Instead of a timer, the next mission is offered behind an ad, and clicking it
				// activates one at once.
				Assert.Contains("text mainText: New mission\n  text subText: Watch an ad", offer.Replace("\r", ""));
				Assert.False(Missions.IsMissionActive);
				string unlocked = play.Do("click mainBigButton", "wait 2", "screen");
				Assert.True(Missions.IsMissionActive);
				Assert.Contains("button mainMissionBigButton", unlocked);
				Assert.Contains("text subText: 0 / " + (int)Missions.Objective, unlocked);
			});
		}

		[Fact]
		public void AMissionCountAchievementCompletesAtItsCountAndWithOneTypeUnlockedTheNextMissionIsOfThatType() {
			Isolated.Run(() => Install(() => { Missions.NewMission(); Missions.ApplyChanges(); }));
			Isolated.Run(() => {
				Play play = Later("--no-ads");
				// Only the current mission's type is unlocked by the best score.
				var current = Missions.CurrentMission;
				// Every mission of another type gets an unlock score of 100000, so the best score
				// unlocks only the current type.
				foreach (var other in ((telvivik.fluffyfall.missions.Missions)SceneKit.Get(Missions, "missions")).missions.Where(m => m.type != current.type)) other.unlockScore = 100000;
				play.Do("click playButton", "wait 3");
				Assert.Contains("text mainText: Mission complete", Run(play, 5f));
				play.Do("click mainBigButton", "wait 1", "click okButton", "wait 2");
				// The objective named missions counts completed missions; its first step is
				// complete after this one.
				var count = SceneKit.Asset<telvivik.fluffyfall.achievements.Achievements>("Missions/Achievements").objectives.Single(o => o.name == "missions");
				Assert.True(Saves.Save.GetAchievementObjectiveSave(count).steps[0].completed);

				MissionSave save = (MissionSave)SceneKit.Get(Missions, "missionSave");
				save.lastRewardTime = DateTime.UtcNow.AddHours(-3).ToBinary();
				SceneKit.Set(Missions, "missionSave", save);
				play.Do("click playAgainButton", "wait 1");
				// Run goes on a task with a 30 s limit, so a hang while drawing the mission fails
				// the test instead of blocking it.
				Assert.True(System.Threading.Tasks.Task.Run(() => Run(play)).Wait(TimeSpan.FromSeconds(30)), "the end screen draws a new mission");
				Assert.True(Missions.IsMissionActive);
				Assert.Equal(current.type, Missions.CurrentMission.type);
			});
		}

		[Fact]
		public void AchievementProgressIsKeptInTheSaveAndReportedOnceSignedIn() {
			Isolated.Run(() => Install());
			Isolated.Run(() => {
				Play play = Later("--no-ads");
				// Signed out, the run's progress is still saved, and the manager logs that it
				// cannot report it.
				DataManager.Instance.SignOutUser();
				play.Do("click playButton", "wait 3");
				Run(play);
				var score = SceneKit.Asset<telvivik.fluffyfall.achievements.Achievements>("Missions/Achievements").objectives[0];
				float progress = Saves.Save.GetAchievementObjectiveSave(score).progress;
				Assert.True(progress > 10f);
				Assert.Contains("ACHIEVEMENT MANAGER :: CANNOT REPORT STEP OF UNAUTHENTICATED USER", play.Log);

				// After sign-in, the next SaveGame and a second of waiting report the kept
				// progress.
				DataManager.Instance.UserRequestedAuthentication(null);
				Saves.SaveGame(ok => { });
				play.Do("wait 1");
				IAchievement[] reported = null;
				Social.LoadAchievements(a => reported = a);
				// The reported percent is progress / objective * 100, checked to 3 decimal places;
				// progress 25 against an objective of 100 would give 25.
				Assert.Equal(progress / score.steps[0].objective * 100f, reported.Single(a => a.id == score.steps[0].achievementId).percentCompleted, 3);
				// Stored as AppDomain data so the third run, after a new start, can compare the
				// loaded progress.
				AppDomain.CurrentDomain.SetData("rewards.progress", progress);
			});
			Isolated.Run(() => {
				Later("--no-ads");
				var score = SceneKit.Asset<telvivik.fluffyfall.achievements.Achievements>("Missions/Achievements").objectives[0];
				Assert.Equal((float)AppDomain.CurrentDomain.GetData("rewards.progress"), Saves.Save.GetAchievementObjectiveSave(score).progress);
			});
		}

		[Fact]
		public void DailySpinOnTheEndScreenAddsTheSlotsGoldDoubledByAnAdThenWaits() {
			Isolated.Run(() => Install(DailyDue));
			Isolated.Run(() => {
				// Started with ads, so the double button is available after the spin.
				Play play = Later();
				play.Do("click playButton", "wait 3");
				Assert.Contains("text mainText: Daily reward\n  text subText: Every day", Run(play).Replace("\r", ""));
				Assert.Contains("button spinButton", play.Do("click mainBigButton", "wait 1", "screen"));
				int gold = Saves.Save.Gold;
				// A gold slot is chosen, and its enum value is the gold amount.
				SpinReward slot = Seed(false);
				play.Do("click spinButton");
				// The gold is added and saved as soon as the spin is clicked, before the wheel's
				// animation time.
				Assert.Equal(gold + (int)slot, Saves.Save.Gold);
				Assert.Contains("GAME SAVED AFTER REWARDED GOLD", play.Log);
				string won = play.Do("wait 6", "screen");
				Assert.Contains("text goldText: " + (int)slot + " g", won);
				string doubled = play.Do("click doubleButton", "wait 2", "screen");
				// The double adds the slot's gold again; a slot worth 20 would bring the total
				// gain to 40.
				Assert.Equal(gold + 2 * (int)slot, Saves.Save.Gold);
				Assert.Contains("text goldText: " + 2 * (int)slot + " g", doubled);
				string waits = play.Do("click okButton", "wait 2", "screen");
				// The daily reward then waits four hours, so the timer reads 3:59, and the DAILY
				// reward is no longer available.
				Assert.Contains("text mainText: Daily reward\n  text subText: Available in 3:59:", waits.Replace("\r", ""));
				Assert.False(RewardsManager.Instance.GetReward("DAILY").IsAvailable);
			});
		}

		[Fact]
		public void DailySpinOnTheMainMenuAddsAndSavesTheSlotsGold() {
			Isolated.Run(() => Install(DailyDue));
			Isolated.Run(() => {
				Play play = Later("--no-ads");
				int gold = Saves.Save.Gold;
				// On the main menu, the daily reward is reached through useRewardButton instead of
				// the end screen.
				Assert.Contains("button spinButton", play.Do("click useRewardButton", "wait 1", "screen"));
				SpinReward slot = Seed(false);
				play.Do("click spinButton", "wait 6");
				Assert.Equal(gold + (int)slot, Saves.Save.Gold);
				Assert.Contains("GAME SAVED AFTER REWARDED GOLD", play.Log);
				Assert.False(RewardsManager.Instance.GetReward("DAILY").IsAvailable);
			});
		}

		[Fact]
		public void DailySpinsFreeGatchaSlotOpensTheFreeGatcha() {
			Isolated.Run(() => Install(DailyDue));
			Isolated.Run(() => {
				Play play = Later("--no-ads");
				play.Do("click playButton", "wait 3");
				Run(play);
				int gold = Saves.Save.Gold;
				play.Do("click mainBigButton", "wait 1");
				// A gatcha slot gives no gold. Its win screen has only ok, which opens the gatcha
				// with the free lever.
				Seed(true);
				string won = play.Do("click spinButton", "wait 6", "screen");
				Assert.Contains("screen WinRewardScreen\n  button okButton", won.Replace("\r", ""));
				string gatcha = play.Do("click okButton", "wait 4", "screen");
				Assert.NotNull(UnityEngine.Object.FindObjectOfType<GatchaMenuManager>());
				Assert.True(GameObject.Find("freePushButton").activeInHierarchy);
				Assert.Equal(gold, Saves.Save.Gold);
			});
		}

		[Fact]
		public void EarnGoldOfferPlaysAnAdThenTheLuckyCardsGiveThePickedCardsGold() {
			// With the mission rewarded just now, the end screen is expected to offer the
			// earn-a-prize ad instead.
			Isolated.Run(() => Install(() => Saves.Save.Mission = new MissionSave { lastRewardTime = DateTime.UtcNow.ToBinary() }));
			Isolated.Run(() => {
				Play play = Later();
				play.Do("click playButton", "wait 3");
				Assert.Contains("text mainText: Earn a prize\n  text subText: Watch an ad", Run(play).Replace("\r", ""));
				int gold = Saves.Save.Gold;
				play.Do("click mainBigButton", "wait 3");
				LuckyCardManager cards = UnityEngine.Object.FindObjectOfType<LuckyCardManager>();
				// Card index 2 is the one clicked below as card2; its label's leading number is
				// one of 20, 30, 40 or 50.
				int won = int.Parse(((UnityEngine.UI.Text[])SceneKit.Get(cards, "cardsText"))[2].text.Split(' ')[0]);
				Assert.Contains(won, new[] { 20, 30, 40, 50 });
				string shown = play.Do("click card2", "wait 3", "screen");
				Assert.Equal(gold + won, Saves.Save.Gold);
				Assert.Contains("SAVE GAME AFTER AD WATCH : True", play.Log);
				Assert.Contains("text goldText: " + won + " g", shown);
				Assert.Null(UnityEngine.Object.FindObjectOfType<LuckyCardManager>());
				// Once the prize is given, the offer is gone from the next screen.
				Assert.DoesNotContain("Earn a prize", play.Do("click okButton", "wait 2", "screen"));
			});
		}

		[Fact]
		public void FirstRunSpinStopsOnItsSlotThenTheFirstRunGatchaIsOffered() => Isolated.Run(() => {
			// A fresh start without the Play helpers, so the whole first-run path runs, including
			// the first spin.
			Play play = new Play(null, "--no-ads");
			play.Do("wait 3", "click acceptButton", "wait 8");
			string end = Run(play);
			Assert.Contains("text mainText: Daily reward", end);
			// The first-run spin lands on its own slot whatever the random state, shows 100 gold
			// and moves the step to DailyRewardCollected.
			play.Do("click mainBigButton", "wait 1", "click spinButton");
			Assert.Equal(GlobalData.FTUEStep.DailyRewardCollected, Saves.Global.content.FTUEStep);
			Assert.True(Saves.Save.Gold >= 100);
			Assert.Contains("text goldText: 100 g", play.Do("wait 6", "screen"));
			string offer = play.Do("click okButton", "wait 2", "screen");
			// Ok then offers the gatcha, which opens with the paid lever.
			Assert.Contains("text mainText: Gatcha", offer);
			play.Do("click mainBigButton", "wait 3");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<GatchaMenuManager>());
			Assert.True(GameObject.Find("pushButton").activeInHierarchy);
		});

		[Fact]
		public void AfterTheFirstRunGatchaTheEndScreenOffersAMissionNotTheGatcha() => Isolated.Run(() => {
			// The first-run gatcha runs right after consent with 100 gold, then ok ends it with
			// the step Completed.
			Play play = Play.Consented("--no-ads");
			Saves.Save.AddGold(100);
			ApplicationManager.Instance.OpenFTUEGatcha();
			play.Do("wait 2", "press pushButton", "wait 6", "release", "wait 2", "click glassButton", "wait 1", "click okButton", "wait 4");
			Assert.Equal(GlobalData.FTUEStep.Completed, Saves.Global.content.FTUEStep);
			// With 200 more gold and the menu dialogs closed, the next run's end screen offers a
			// mission and no longer the gatcha.
			Saves.Save.AddGold(200);
			play.Do("click claimButton", "wait 3", "click okButton", "wait 2", "click playButton", "wait 3");
			string end = Run(play);
			Assert.Contains("button mainMissionBigButton", end);
			Assert.DoesNotContain("text mainText: Gatcha", end);
		});
	}
}
