using System;
using System.IO;
using quarefen.core;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.game;
using telvivik.fluffyfall.services;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;
using UnityEngine;
using Xunit;

namespace tests {
	/// <summary>The challenge of a run: offered, accepted, won (a skin or gold), failed and retried; its lives.</summary>
	public class ChallengeTests {
		static SaveService Saves => Services.GetService<SaveService>();
		static GameManager Game => GameManager.Instance;
		static Challenge Challenge => Game.CurrentChallenge;
		static Skin Starry => DataManager.Instance.Skins["c1b0e5d9-starry"];

		/// <summary>A first start, the player having then played that many runs; its data folder is carried to the next start.</summary>
		static void Ready(int games) {
			Play first = Play.Consented("--no-ads");
			Play.FirstRunOver();
			for (int i = 0; i < games; i++) Saves.Save.AddGamePlayed();
			Saves.SaveGame(ok => { });
			first.Do("quit");
			Isolated.Carried = first.DataDir;
		}

		/// <summary>
		/// With two runs played, the first run of the later start offers no challenge and the next
		/// one does.
		/// </summary>
		static void TwoRuns() => Ready(2);
		static void ThreeRuns() => Ready(3);

		/// <summary>A later start (in a fresh process state) on the main menu.</summary>
		static Play Menu(params string[] args) {
			Play later = new Play(Isolated.Carried, args);
			later.Do("wait 4");
			return later;
		}

		/// <summary>A run offering the challenge, accepted, the creature set falling.</summary>
		static Play Accepted(params string[] args) {
			Play play = Menu(args);
			// The short drag sets the creature falling once the challenge has switched the
			// gameplay.
			play.Do("click playButton", "wait 1", "click challengeButton", "wait 1.5", "drag 10 0 0.1");
			return play;
		}

		/// <summary>The creature leaves the tube at once, before scoring.</summary>
		static string Die(Play play, float wait = 3f) => play.Do("drag 1500 0 0.3", "wait " + wait, "screen");

		[Fact]
		public void AfterEnoughRunsTheRunOffersTheChallengeWhichTimesOut() {
			Isolated.Run(TwoRuns);
			Isolated.Run(() => {
				Play play = Menu("--no-ads");
				Assert.DoesNotContain("button challengeButton", play.Do("click playButton", "wait 1", "screen"));
				Assert.Null(Challenge);
				Die(play);
				string offer = play.Do("click playAgainButton", "wait 1", "screen");
				Assert.Contains("button challengeButton\n  text title: Daily challenge\n  text subtitle: FIRST\n  text reward: Win Starry", offer.Replace("\r", ""));
				// Offered but not accepted, the challenge still holds its one life.
				Assert.Equal(1, Challenge.RemainingLifes);
				// Left alone for five seconds, the offer goes away; starting then plays the
				// classic gameplay and keeps the life.
				Assert.DoesNotContain("button challengeButton", play.Do("wait 5", "screen"));
				play.Do("drag 10 0 0.1", "wait 2");
				Assert.Contains("GAME MANAGER :: STARTING CLASSIC GAMEPLAY", play.Log);
				Assert.False(Challenge.Accepted);
				Assert.Equal(1, Challenge.RemainingLifes);
				Assert.True(Game.currentScore > 0f);
			});
		}

		[Fact]
		public void AcceptingSwitchesGameplayAndSkinShowsThePointsLeftAndSpendsALife() {
			Isolated.Run(ThreeRuns);
			Isolated.Run(() => {
				Play play = Menu("--no-ads");
				play.Do("click playButton", "wait 1", "click challengeButton", "wait 1.5");
				Assert.Contains("text objectiveChallengeName: FIRST CHALLENGE\n  text objectiveChallengeDescription: Score past the objective\n  text objectiveChallengeScore: 20",
					play.Do("screen").Replace("\r", ""));
				Assert.True(Challenge.Accepted);
				// Accepting spends the only life (1 to 0) and swaps in the challenge skin, scaled
				// 1.3.
				Assert.Equal(0, Challenge.RemainingLifes);
				Assert.Equal("Cherry", Game.Fluffy.Appearance.Skin.name);
				Assert.Equal(1.3f, Game.Fluffy.transform.localScale.x, 3);
				play.Do("drag 10 0 0.1", "wait 1");
				Assert.Contains("GAME MANAGER :: STARTING CHALLENGE GAMEPLAY FIRST", play.Log);
				Assert.Same(Challenge.Config.gameplay, Game.CurrentGameplay);
				int points = (int)Game.currentScore;
				// Still under the objective of 20, so the run is not won yet.
				Assert.InRange(points, 1, 19);
				int left = int.Parse(((UnityEngine.UI.Text)host.SceneKit.Get(telvivik.fluffyfall.ui.UIManager.Instance.GameUI.ChallengeHUD, "objectiveChallengeScore")).text);
				// The HUD may trail the score by a point: with 12 points it shows 8 or 9 left.
				Assert.InRange(left, 20 - points, 21 - points);
			});
		}

		[Fact]
		public void WinningTheFirstChallengeGrantsAndRevealsTheSkinThenMakesItShiny() {
			Isolated.Run(ThreeRuns);
			Isolated.Run(() => {
				Play play = Accepted("--no-ads");
				Assert.Contains("text wonText: Challenge won!", play.Do("wait 3", "screen"));
				Assert.True(Challenge.Won);
				// Won, the creature eases to rest; the bones, steered sideways only, gain no fall speed from the body's easing.
				Assert.All((System.Collections.Generic.List<Rigidbody>)host.SceneKit.Get(Game.Fluffy.GetComponent<FluffyIdleController>(), "bones"), b => Assert.Equal(0f, b.velocity.y));
				string reveal = play.Do("wait 2", "screen");
				Assert.Contains("screen TurnaroundScreen\n  button okButton\n  text skinName: Starry", reveal.Replace("\r", ""));
				Assert.True(Starry.IsOwned);
				Assert.False(Starry.IsShiny);
				Assert.True(Challenge.Save.completed);
				Assert.Contains("GAME SAVED AFTER REWARDED SHINY", play.Log);
				Assert.Contains("screen EndMenu", play.Do("click okButton", "wait 2", "screen"));

				// Owned but not shiny, the skin is offered again and its shiny version granted.
				Challenge.Save.completed = false;
				// A life back, so the offer can be accepted again within the same session.
				Challenge.RemainingLifes = 1;
				Assert.Contains("text reward: Win Starry", play.Do("click playAgainButton", "wait 1", "screen"));
				play.Do("click challengeButton", "wait 1.5", "drag 10 0 0.1", "wait 5");
				Assert.Contains("TURNAROUND SCREEN :: SHOW Starry NEW True SHINY True", play.Log);
				Assert.True(Starry.IsShiny);
				play.Do("quit");
				Isolated.Carried = play.DataDir;
			});
			Isolated.Run(() => {
				// A fresh start reads the completion and the shiny skin back from the data folder.
				Menu("--no-ads");
				Assert.True(Services.GetService<ChallengeService>().challenges.firstChallenge.Save.completed);
				Assert.True(Starry.IsShiny);
			});
		}

		[Fact]
		public void WinningTheDailyChallengeGivesGoldDoubledByAnAd() {
			Isolated.Run(ThreeRuns);
			Isolated.Run(() => {
				// Started without --no-ads, so the ad can double the reward.
				Play play = Menu();
				// With the first challenge done, the daily one (SPEED) is offered instead.
				Services.GetService<ChallengeService>().challenges.firstChallenge.Save.completed = true;
				play.Do("click playButton", "wait 1");
				Assert.Equal("SPEED", Challenge.Config.name);
				play.Do("click challengeButton", "wait 1.5", "drag 10 0 0.1");
				Assert.Contains("text objectiveChallengeScore: 30", play.Do("screen"));
				string reward = play.Do("wait 6", "screen");
				Assert.Contains("button doubleButton", reward);
				Assert.Equal(100, Saves.Save.Gold);
				Assert.True(Challenge.Save.completed);
				// After the win the objective reads 60, twice the 30 shown when the run began.
				Assert.Equal(60, Challenge.Objective);
				play.Do("click doubleButton", "wait 3", "click okButton", "wait 2");
				Assert.Equal(200, Saves.Save.Gold);
				Assert.Contains("screen EndMenu", play.Do("screen"));
			});
		}

		[Fact]
		public void WithoutLivesTheOfferPlaysAnAdAndAnAdThatDoesNotPlayDeclinesOnce() {
			Isolated.Run(ThreeRuns);
			Isolated.Run(() => {
				Play play = Menu();
				// No lives and a try just now: the offer asks for an ad instead of a life.
				Saves.Save.ChallengeRemainingLifes = 0;
				Saves.Save.LastChallengeDatetime = DateTime.Now;
				Assert.Contains("button challengeAdsButton", play.Do("wait 3", "click playButton", "wait 1", "screen"));
				var hud = telvivik.fluffyfall.ui.UIManager.Instance.GameUI.ChallengeHUD;
				// The HUD's handler is wrapped to count declines while still running it.
				Action<bool> handle = hud.OnChallengeAccepted;
				int declined = 0;
				hud.OnChallengeAccepted = accepted => { if (!accepted) declined++; handle(accepted); };
				// Offline, the ad cannot play, and the challenge must be declined exactly once.
				VoxelBusters.NativePlugins.NetworkConnectivity.Offline = true;
				play.Do("click challengeAdsButton", "wait 6");
				Assert.Equal(1, declined);
				Assert.False(Challenge.Accepted);
			});
		}

		[Fact]
		public void AFailedChallengeIsRetriedThroughAnAdThenForFreeThenEnds() {
			Isolated.Run(ThreeRuns);
			Isolated.Run(() => {
				Play play = Accepted();
				string failed = Die(play);
				Assert.Contains("text failedText: Challenge failed\n  button retryButton", failed.Replace("\r", ""));
				// Retrying through the ad gives back one life (0 to 1).
				play.Do("click retryButton", "wait 1");
				Assert.Equal(1, Challenge.RemainingLifes);
				Assert.True(Game.Ingame);
				Assert.Contains("text objectiveChallengeScore: 20", play.Do("screen"));
				play.Do("drag 10 0 0.1");
				// The second failure offers a free retry, which spends that life; the third
				// failure ends the challenge.
				Assert.Contains("button retryButtonNoAd", Die(play));
				play.Do("click retryButtonNoAd", "wait 1", "drag 10 0 0.1");
				Assert.Equal(0, Challenge.RemainingLifes);
				Die(play);
				string end = play.Do("wait 5", "screen");
				Assert.Contains("screen EndMenu", end);
				Assert.DoesNotContain("objectiveChallenge", end);
				Assert.False(Challenge.Won);
			});
		}

		[Fact]
		public void LivesComeBackAfterTheDelayOrTheNextDayMeanwhileTheMinutesToTheNextTryShow() {
			Isolated.Run(ThreeRuns);
			Isolated.Run(() => {
				string remote = Path.Combine(Path.GetTempPath(), "challenge-" + Guid.NewGuid().ToString("N") + ".json");
				// A remote setting makes lives return 120 minutes after the last try.
				File.WriteAllText(remote, "{\"ChallengeRestoreLifeDelay\": 120}");
				Play play = Accepted("--no-ads", "--remote", remote);
				// With --no-ads the failure leads straight to the end menu.
				Assert.Contains("screen EndMenu", Die(play, 4f));
				string wait = play.Do("click playAgainButton", "wait 1", "screen");
				// Minutes left of the 120, rounded down once seconds have passed: 118 or 119.
				Assert.InRange(Challenge.TimeToNextTry, 118, 119);
				Assert.Contains("button nextTryButton (not interactable)", wait);
				Assert.Contains("text reward: Next try in " + Challenge.TimeToNextTry + " min", wait);

				// 121 minutes since the last try is past the 120-minute delay, so a life comes
				// back.
				Saves.Save.LastChallengeDatetime = DateTime.Now.AddMinutes(-121);
				Die(play);
				Assert.Contains("button challengeButton", play.Do("click playAgainButton", "wait 1", "screen"));
				Assert.Equal(1, Challenge.RemainingLifes);

				// A new day since the last try gives the life back and resets the challenge to its
				// first step.
				Challenge.RemainingLifes = 0;
				Challenge.Save.currentStep = 1;
				Saves.Save.LastChallengeDatetime = DateTime.Now.AddDays(-1);
				Die(play);
				Assert.Contains("button challengeButton", play.Do("click playAgainButton", "wait 1", "screen"));
				Assert.Equal(1, Challenge.RemainingLifes);
				Assert.Equal(0, Challenge.Save.currentStep);
			});
		}
	}
}
