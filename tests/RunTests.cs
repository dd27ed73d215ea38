/*
 * Plays whole runs through Play scripts of waits, clicks, drags and key presses, then checks game
 * state, the screen dump and the log. FirstRun reaches the run of a first start by accepting
 * consent. Menu builds on it: it marks the first run over, saves and quits, then starts again on
 * the same data folder so the main menu appears. Die ends a run by steering out of the tube and
 * returns the dump with the end menu. The static properties look everything up again on each read,
 * because the game manager is gone after a quit and comes back with the next run.
 */
using System;
using System.IO;
using System.Linq;
using host;
using quarefen.core;
using telvivik.fluffyfall.game;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.ui;
using UnityEngine;
using Xunit;

namespace tests {
	/// <summary>A run: fall, score, tubes, gold, fire steps, steering, the end of the run, pause, the end screen.</summary>
	public class RunTests {
		static SaveService Saves => Services.GetService<SaveService>();
		static GameManager Game => GameManager.Instance;
		static Transform Fluffy => Game.Fluffy.transform;

		/// <summary>A first start up to its first run: the creature falls, waiting for the first touch.</summary>
		static Play FirstRun(params string[] args) {
			Play play = new Play(args);
			// Waits out the splash, accepts the consent popup and waits for the fall to begin; the
			// Ingame assert stops a broken setup here rather than later.
			play.Do("wait 3", "click acceptButton", "wait 8");
			Assert.True(Game.Ingame);
			return play;
		}

		/// <summary>A later start (first run done), on the main menu.</summary>
		static Play Menu(params string[] args) {
			Play first = FirstRun(args);
			// Marking the first run over and saving before the quit is what makes the second
			// start, on the same data folder, land on the main menu.
			Play.FirstRunOver();
			Saves.SaveGame(ok => { });
			first.Do("quit");
			Play later = new Play(first.DataDir, args);
			later.Do("wait 4");
			return later;
		}

		/// <summary>The creature leaves the tube sideways; the run is over once the end screen shows.</summary>
		static string Die(Play play) {
			// A long sideways drag pushes the creature out of the tube; the three-second wait lets
			// the end screen come up before the dump.
			return play.Do("drag 1500 0 0.3", "wait 3", "screen");
		}

		[Fact]
		public void TheCreatureFallsScoresCollectsGoldPassesFireStepsAndSteersOutOfTheTube() => Isolated.Run(() => {
			Play play = FirstRun("--no-ads");
			// A short drag is the first touch that starts the fall.
			play.Do("drag 10 0 0.1", "wait 6");
			float score = Game.currentScore, distance = Game.TotalDistance;
			ScoreSteps steps = SceneKit.Asset<ScoreSteps>("Gameplay/ScoreSteps");
			Assert.True(score > steps.steps[0].step);
			// The index is the number of thresholds at or below the score, clamped to the last
			// entry. With thresholds 0, 50 and 100 and a score of 70 it is 2, the 100 entry; any
			// score of 100 or more also gives 2.
			ScoreSteps.ScoreStep step = steps.steps[Math.Min(steps.steps.Count(s => s.step <= score), steps.steps.Count - 1)];
			Assert.Equal(step.ps2Color, UIManager.Instance.GameUI.ScreenEffectManager.rawImage.material.GetColor("_TintColor"));
			ParticleSystem fire = (ParticleSystem)SceneKit.Get(UnityEngine.Object.FindObjectOfType<AmbianceFlammesManager>(), "ps1");
			Assert.Equal(step.ps1colorMin, fire.main.startColor.colorMin);
			play.Do("click pauseButton", "wait 1");
			// While paused, the tint falls back to the first step's color; after unpausing it is
			// recomputed from the score, which has moved in the meantime.
			Assert.Equal(steps.steps[0].ps2Color, UIManager.Instance.GameUI.ScreenEffectManager.rawImage.material.GetColor("_TintColor"));
			play.Do("click unpauseButton", "wait 2");
			step = steps.steps[Math.Min(steps.steps.Count(s => s.step <= Game.currentScore), steps.steps.Count - 1)];
			Assert.Equal(step.ps2Color, UIManager.Instance.GameUI.ScreenEffectManager.rawImage.material.GetColor("_TintColor"));

			play.Do("wait 35");
			float fallen = Game.TotalDistance - distance;
			// Score grows one for one with distance, within 5%: 1000 units fallen allows a gain
			// between 950 and 1050.
			Assert.InRange(Game.currentScore - score, fallen * 0.95f, fallen * 1.05f);
			Tube[] tubes = UnityEngine.Object.FindObjectsOfType<Tube>();
			// Falling further than all present tubes laid end to end means tubes were reused
			// ahead; a tube lying over 100 units below the creature is one ahead of the fall.
			Assert.True(Game.TotalDistance > tubes.Sum(t => t.Size), "the tubes behind were laid again ahead");
			Assert.Contains(tubes, t => t.transform.position.y < Fluffy.position.y - 100f);
			Assert.True(Saves.Save.Gold > 0);
			Assert.Contains("text Goldtext: " + Saves.Save.Gold + " G", play.Do("screen"));

			// The expected travel is the drag scaled by 50 over the screen height: a 200 drag on a
			// 1000-high screen gives 10 units.
			float x = Fluffy.localPosition.x, steered = 200f / Screen.height * 50f;
			play.Do("drag 200 0 0.3", "wait 0.5");
			// The absolute position stays between 2 and 15.
			Assert.InRange(Fluffy.localPosition.x, 2f, 15f);
			// It moves as far as the pointer, 60 frames a second against 50 physics steps.
			Assert.InRange(Fluffy.localPosition.x - x, steered * 0.97f, steered * 1.03f);
			string end = Die(play);
			// The end of the run shows three ways: in the log, in Ingame turning false and in the
			// end menu on screen.
			Assert.Contains("GAME MANAGER :: ON GAME LOST", play.Log);
			Assert.False(Game.Ingame);
			Assert.Contains("screen EndMenu", end);
		});

		[Fact]
		public void PauseStopsTheRunResumeCountsDownRestartBeginsAgainQuitLeaves() => Isolated.Run(() => {
			Play play = Menu("--no-ads");
			play.Do("click playButton", "wait 3", "drag 10 0 0.1", "wait 2");
			// Gold counting up on the HUD (a reward's) goes on after the pause.
			ScoreText hud = (ScoreText)SceneKit.Get(UIManager.Instance.GameUI, "scoreText");
			int gold = hud.Gold;
			// The 30 is checked against the HUD again after the pause and the Escape round trip.
			UIManager.Instance.GameUI.AddGolds(30);
			string paused = play.Do("wait 0.5", "click pauseButton", "wait 2", "screen");
			float score = Game.currentScore;
			Assert.Equal(0f, Time.timeScale);
			Assert.Contains("screen pausePanel", paused);
			// Right after unpausing, during the countdown, the score has not moved; it grows only
			// a second later.
			play.Do("click unpauseButton", "wait 1");
			Assert.Equal(score, Game.currentScore);
			play.Do("wait 1");
			Assert.True(Game.currentScore > score);

			// Escape opens the pause panel, and a second Escape closes it and restores time scale
			// 1.
			Assert.Contains("screen pausePanel", play.Do("key Escape", "wait 1", "screen"));
			Assert.DoesNotContain("screen pausePanel", play.Do("key Escape", "wait 2", "screen"));
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(gold + 30, hud.Gold);
			// An application suspend and resume leaves the run paused, with time scale 0, rather
			// than resuming it.
			play.Do("pause", "resume");
			Assert.Equal(0f, Time.timeScale);
			// Restart from that paused state sets time back to 1 and the score to 0, and logs a
			// new game start.
			string restarted = play.Do("click restartButton", "wait 1", "screen");
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0f, Game.currentScore);
			Assert.Contains("GAME MANAGER :: START GAME", restarted);
			Assert.DoesNotContain("screen pausePanel", restarted);

			// Quitting from the pause panel destroys the game manager and returns to the menu with
			// time running.
			string menu = play.Do("drag 10 0 0.1", "wait 1", "click pauseButton", "click quitButton", "wait 3", "screen");
			Assert.Equal(1f, Time.timeScale);
			Assert.Null(UnityEngine.Object.FindObjectOfType<GameManager>());
			Assert.Contains("button playButton", menu);
		});

		[Fact]
		public void EndOfRunSlidesTheWaterKeepsTheBestScoreCountsSendsSavesThenOffersRating() => Isolated.Run(() => {
			// A remote settings file unique to this test turns the rating prompt on after every
			// single game.
			string remote = Path.Combine(Path.GetTempPath(), "rate-" + Guid.NewGuid().ToString("N") + ".json");
			File.WriteAllText(remote, "{\"RateMeActivated\": true, \"GamesBetweenTwoRateMe\": 1}");
			Play play = Menu("--no-ads", "--remote", remote);
			play.Do("click playButton", "wait 3", "drag 10 0 0.1", "wait 5");
			int games = Saves.Save.GamesCount;
			// The save file's timestamp before the death; a later timestamp after the run shows
			// that the end of run wrote the file.
			DateTime saved = File.GetLastWriteTimeUtc(Path.Combine(play.DataDir, "save_data1_0_13.ff"));
			string end = Die(play);
			// The score as three zero-padded digits, one per text: 42 becomes "042", shown as 0, 4
			// and 2.
			string score = ((int)Game.currentScore).ToString("000");
			// _Screen at 1 means the water effect has fully slid over the screen.
			Assert.Equal(1f, ((UnityEngine.UI.RawImage)SceneKit.Get(UIManager.Instance.GameUI.WaterEffect, "rawImage")).material.GetFloat("_Screen"));
			Assert.Contains("screen EndMenu", end);
			// Carriage returns are dropped so the multi-line match holds with either line ending.
			Assert.Contains("text Scoretext1: " + score[0] + "\n  text Scoretext2: " + score[1] + "\n  text Scoretext3: " + score[2], end.Replace("\r", ""));
			Assert.Equal((int)Game.currentScore, Saves.Save.BestScore);
			Assert.Contains("button okButton\n  button shareButton\n  text scoreText: " + (int)Game.currentScore, end.Replace("\r", ""));
			Assert.Equal(games + 1, Saves.Save.GamesCount);
			Assert.Contains("[Analytics] Game {Time=", play.Log);
			Assert.Contains("Score=" + (int)Game.currentScore + ", Death type=Obstacle", play.Log);
			Assert.Contains("GAME MANAGER :: ENDGAME SAVE True", play.Log);
			Assert.True(File.GetLastWriteTimeUtc(Path.Combine(play.DataDir, "save_data1_0_13.ff")) > saved);

			Assert.DoesNotContain("button storeButton", end);
			// The rating dialog comes only after the end screen's OK, and showing it resets the
			// counter of games since the last prompt to 0.
			string rate = play.Do("click okButton", "wait 1", "screen");
			Assert.Contains("button storeButton\n  button cancelButton", rate.Replace("\r", ""));
			Assert.Equal(0, PlayerPrefs.GetInt("GAME_PLAYED_SINCE_LAST_PROMPT"));
		});

		[Fact]
		public void EndScreenPlaysAgainThenGoesBackToTheMainMenu() => Isolated.Run(() => {
			Play play = Menu("--no-ads");
			play.Do("click playButton", "wait 3", "drag 10 0 0.1", "wait 2");
			Die(play);
			// Play again starts a new run straight from the end screen, with a zero score and the
			// water effect hidden.
			string again = play.Do("click playAgainButton", "wait 1", "screen");
			Assert.True(Game.Ingame);
			Assert.Equal(0f, Game.currentScore);
			Assert.DoesNotContain("screen EndMenu", again);
			Assert.False(UIManager.Instance.GameUI.WaterEffect.gameObject.activeSelf);
			play.Do("drag 10 0 0.1", "wait 2");
			Assert.True(Game.currentScore > 0f);
			Die(play);
			// Back from the second end screen destroys the game manager and returns to the main
			// menu.
			string menu = play.Do("click backButton", "wait 3", "screen");
			Assert.Null(UnityEngine.Object.FindObjectOfType<GameManager>());
			Assert.Contains("button playButton", menu);
			Assert.DoesNotContain("screen EndMenu", menu);
		});
	}
}
