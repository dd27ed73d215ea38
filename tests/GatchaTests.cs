/*
 * Drives the gatcha screen end to end through a started game, with each test in its own isolated
 * load context. A test first builds a save with FirstRun or Menu, then sends input through Play.Do
 * and checks the printed screen, the log and the save. Menu writes the save, quits and starts
 * again on the same data folder, so the game loads a save with the first run over. Fill holds the
 * lever until the glass button shows, and Won reads the drawn skin from the gatcha manager's
 * private field. The gold figures show a paid pull costing 100: 150 becomes 50.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quarefen.core;
using quarefen.talvetia.commons;
using telvivik.fluffyfall.ads;
using telvivik.fluffyfall.gatcha;
using telvivik.fluffyfall.luckcards;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;
using telvivik.fluffyfall.ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace tests {
	/// <summary>The gatcha: a paid pull with the lever, the retry, the result buttons, the gold shortfall, free and first-run pulls, back.</summary>
	public class GatchaTests {
		/// <summary>
		/// Looked up on each access, so it returns the service registered at that moment. This
		/// matters because Menu starts the game twice within one run.
		/// </summary>
		static SaveService Saves => Services.GetService<SaveService>();

		/// <summary>A first start, up to its first run, with that much gold given through the save.</summary>
		static Play FirstRun(int gold, params string[] args) {
			// Consent is accepted, so the first run begins; the gold below goes into the in-memory
			// save only and is not written here.
			Play first = Play.Consented(args);
			Saves.Save.AddGold(gold);
			return first;
		}

		/// <summary>A later start (first run done, calendar claimed today) with that much gold, on the main menu.</summary>
		static Play Menu(int gold, params string[] args) {
			Play first = FirstRun(gold, args);
			// FirstRunOver writes the global data but not the save, so SaveGame follows; its
			// result callback is ignored.
			Play.FirstRunOver();
			Saves.SaveGame(ok => { });
			// Quitting and starting a new Play on the same DataDir makes the game load what was
			// just saved, as on a later launch. The args are passed again so --no-ads still holds.
			first.Do("quit");
			Play later = new Play(first.DataDir, args);
			later.Do("wait 4");
			return later;
		}

		/// <summary>Holds the lever until the glass is full, then prints the screen (the glass button shows).</summary>
		static string Fill(Play play, string lever = "pushButton") {
			// The returned text holds every command's output, including the final screen dump, so
			// callers search it for "button glassButton".
			return play.Do("press " + lever, "wait 6", "release", "wait 2", "screen");
		}

		/// <summary>The skin the last pull drew.</summary>
		static Skin Won() => (Skin)host.SceneKit.Get(UnityEngine.Object.FindObjectOfType<GatchaMenuManager>(), "wonSkin");

		/// <summary>
		/// The pull costs 100, so 150 gold leaves 50. The retry button is absent with --no-ads; the
		/// next test, started with ads, does get one.
		/// </summary>
		[Fact]
		public void PaidPullTakesTheGoldAndRevealsAnOwnedSkin() => Isolated.Run(() => {
			Play play = Menu(150, "--no-ads");
			string gatcha = play.Do("click gatchaButton", "wait 2", "screen");
			Assert.Contains("text gold: 150 G", gatcha);
			Assert.True(GameObject.Find("pushButton").activeInHierarchy);
			// Before the lever is held, the glass button is hidden.
			Assert.DoesNotContain("button glassButton", gatcha);
			Assert.Contains("button glassButton", Fill(play));
			string reveal = play.Do("click glassButton", "wait 1", "screen");
			Assert.Equal(50, Saves.Save.Gold);
			Skin won = Won();
			Assert.True(won.IsOwned);
			Assert.Contains("screen TurnaroundScreen", reveal);
			Assert.Contains("text skinName: " + won.name, reveal);
			foreach (string button in new[] { "okButton", "galleryButton", "playButton" }) {
				Assert.Contains("button " + button, reveal);
			}
			Assert.DoesNotContain("button retryButton", reveal);
		});

		[Fact]
		public void RetryPlaysAnAdIsFreeAndTakesBackTheFirstPrize() => Isolated.Run(() => {
			// With ads, the start goes on to the main menu itself (the ad stand-in is made once a process).
			Play play = FirstRun(100);
			Play.FirstRunOver();
			ApplicationManager.Instance.LoadMainMenu();
			play.Do("wait 5", "click gatchaButton", "wait 2");
			// Ownership and shininess of every skin are recorded by guid before the pull, so the
			// first prize can later be compared with its earlier state.
			var before = telvivik.fluffyfall.data.DataManager.Instance.Skins.skins.ToDictionary(s => s.guid, s => (owned: s.IsOwned, shiny: s.IsShiny));
			Fill(play);
			play.Do("click glassButton", "wait 1");
			Skin first = Won();
			bool wasOwned = before[first.guid].owned, wasShiny = before[first.guid].shiny;
			// 100 gold and one pull leave 0, so the retry below must cost nothing for gold to stay
			// at 0.
			Assert.Equal(0, Saves.Save.Gold);

			// The retry plays a rewarded ad for the gatcha_replace_fluffy placement, and the log
			// line shows it finished. The free lever is then used instead of the paid one.
			play.Do("click retryButton", "wait 2");
			Assert.Contains("[PublishingSDK] rewarded ad finished at gatcha_replace_fluffy", play.Log);
			Assert.Contains("button glassButton", Fill(play, "freePushButton"));
			string reveal = play.Do("click glassButton", "wait 1", "screen");
			Assert.Equal(0, Saves.Save.Gold);
			Assert.NotEqual(first.guid, Won().guid);
			Assert.True(Won().IsOwned);
			Assert.DoesNotContain("button retryButton", reveal);
			// Taking back the first prize means a skin that was new before the pull is no longer
			// owned, while one already owned keeps its earlier shininess.
			if (!wasOwned) Assert.False(first.IsOwned);
			else Assert.Equal(wasShiny, first.IsShiny);
		});

		[Fact]
		public void ResultButtonsPullAgainOpenTheGalleryAndPlay() => Isolated.Run(() => {
			// 300 gold pays for three pulls. After the first, 200 shows, and okButton returns to
			// the lever screen rather than leaving it.
			Play play = Menu(300, "--no-ads");
			play.Do("click gatchaButton", "wait 2");
			Fill(play);
			play.Do("click glassButton", "wait 1");
			string again = play.Do("click okButton", "wait 1", "screen");
			Assert.Contains("text gold: 200 G", again);
			Assert.DoesNotContain("screen TurnaroundScreen", again);
			Assert.Contains("button glassButton", Fill(play));
			play.Do("click glassButton", "wait 1");
			Skin won = Won();
			// The gallery opens focused on the won skin: the application manager's skinToFocus is
			// that very object.
			string gallery = play.Do("click galleryButton", "wait 3", "screen");
			Assert.Contains("screen Gallery", gallery);
			Assert.Same(won, host.SceneKit.Get(ApplicationManager.Instance, "skinToFocus"));

			// From the gallery, back and into the gatcha again for the third pull, which spends
			// the last 100.
			play.Do("click backButton", "wait 2", "click gatchaButton", "wait 2");
			Fill(play);
			play.Do("click glassButton", "wait 1");
			won = Won();
			// Play makes the won skin the save's current skin and enters the Game state.
			play.Do("click playButton", "wait 3");
			Assert.Equal(won.guid, Saves.Save.Skin.guid);
			Assert.Contains("APPLICATIONMANAGER :: ENTER STATE Game", play.Log);
		});

		[Fact]
		public void ARewardedAdWithNoAdOrAnAdClosingUnaskedLeavesTheScreenFree() => Isolated.Run(() => {
			// Zero gold is enough here, because the rewarded ad is requested directly rather than
			// through a button.
			Play play = Menu(0, "--no-ads");
			bool? rewarded = null;
			AdsManager.Instance.ShowRewardedAd(ok => rewarded = ok, AdsVideoEnum.gatcha_replace_fluffy);
			// Asserting false on a bool? fails on null, so with no ad available the callback must
			// already have run with false before ShowRewardedAd returned.
			Assert.False(rewarded);
			Assert.DoesNotContain("screen loadingScreen", play.Do("wait 1", "screen"));
			Assert.True(UIManager.Instance.canBackButton);

			// An ad the SDK shows on its own, no rewarded ad having been asked for.
			bool closed = false;
			AdsManager.Instance.OnAdClosed += () => closed = true;
			// The first agency in the ads manager's priority list is cast to the SDK listener and
			// given a display then a close event by hand, as if the SDK had shown an interstitial.
			var sdkListener = (PublishingSDK.IPublishingListener)((List<AdsAgency>)host.SceneKit.Get(AdsManager.Instance, "priorities"))[0];
			sdkListener.AdWillDisplay("gatcha_replace_fluffy", PublishingSDK.AdType.INTERSTITIAL);
			sdkListener.AdWasClosed("gatcha_replace_fluffy", PublishingSDK.AdType.INTERSTITIAL);
			Assert.True(closed);
			// After that close, OnAdClosed has fired and the listener's own canBackButton field is
			// false.
			Assert.False((bool)host.SceneKit.Get(sdkListener, "canBackButton"));
		});

		[Fact]
		public void NotEnoughGoldEarnsGoldWithTheLuckyCards() => Isolated.Run(() => {
			// The ad stand-in is made once a process (the game keeps its SDK object in a static), so this start goes on
			// to the main menu itself instead of starting again.
			Play play = FirstRun(40);
			// Same effect as Play.FirstRunOver, set by hand and not written, which suffices
			// because no second start follows.
			Saves.Global.content.FTUE = false;
			Saves.Save.UpdateLastClaimDate(DateTime.Now);
			ApplicationManager.Instance.LoadMainMenu();
			// 40 gold is 60 short of a pull, so the screen offers the earn-gold button with the
			// shortfall in its label.
			string offer = play.Do("wait 5", "click gatchaButton", "wait 2", "screen");
			Assert.Contains("button earnGoldGatchaButton", offer);
			Assert.Contains("text label: 60 gold remaining", offer);
			play.Do("click earnGoldGatchaButton", "wait 3");
			LuckyCardManager cards = UnityEngine.Object.FindObjectOfType<LuckyCardManager>();
			Assert.NotNull(cards);
			Button card = ((Button[])host.SceneKit.Get(cards, "cards"))[0];
			// The first card's gold is the leading number of its label; a label starting with 30
			// would mean 40 + 30 = 70 after the pick.
			int gold = int.Parse(((Text[])host.SceneKit.Get(cards, "cardsText"))[0].text.Split(' ')[0]);
			play.Do("click " + card.name, "wait 3");
			Assert.Equal(40 + gold, Saves.Save.Gold);
			string after = play.Do("click okButton", "wait 2", "screen");
			Assert.Contains("text gold: " + (40 + gold) + " G", after);
			Assert.Null(UnityEngine.Object.FindObjectOfType<LuckyCardManager>());
		});

		[Fact]
		public void NoAdSaysHowMuchGoldIsMissing() => Isolated.Run(() => {
			// 70 gold with ads off: 30 short, and the no-gold button is shown instead of the
			// earn-gold one.
			Play play = Menu(70, "--no-ads");
			string shortfall = play.Do("click gatchaButton", "wait 2", "screen");
			Assert.Contains("button noGoldGatchaButton", shortfall);
			Assert.Contains("text label: 30 gold remaining", shortfall);
			// Passes when no active pushButton is found or when the one found is inactive in the
			// hierarchy.
			Assert.False(GameObject.Find("pushButton") != null && GameObject.Find("pushButton").activeInHierarchy);
		});

		[Fact]
		public void FreePullTakesNoGold() => Isolated.Run(() => {
			Play play = Menu(0, "--no-ads");
			// The free gatcha is opened directly: it shows no gold text and uses freePushButton,
			// so gold stays at 0 after the pull.
			ApplicationManager.Instance.OpenFreeGatcha();
			string free = play.Do("wait 2", "screen");
			Assert.DoesNotContain("text gold", free);
			Assert.Contains("button glassButton", Fill(play, "freePushButton"));
			string reveal = play.Do("click glassButton", "wait 1", "screen");
			Assert.True(Won().IsOwned);
			Assert.Equal(0, Saves.Save.Gold);
			Assert.Contains("button okButton", reveal);
		});

		[Fact]
		public void FirstRunPullEndsTheFirstRunPath() => Isolated.Run(() => {
			// Still inside the first run, with 100 gold given: the first-run gatcha takes all of
			// it and offers no retry.
			Play first = FirstRun(100, "--no-ads");
			ApplicationManager.Instance.OpenFTUEGatcha();
			first.Do("wait 2");
			Fill(first);
			string reveal = first.Do("click glassButton", "wait 1", "screen");
			Assert.Equal(0, Saves.Save.Gold);
			Assert.Contains("button okButton", reveal);
			Assert.DoesNotContain("button retryButton", reveal);
			// Ok ends the first run: the FTUE flag is cleared and the main menu state is entered.
			first.Do("click okButton", "wait 3");
			Assert.False(Saves.Global.content.FTUE);
			Assert.Contains("APPLICATIONMANAGER :: ENTER STATE Main", first.Log);
			first.Do("quit");
			// Each Play points the engine output at its own writer, so this log holds only the
			// later start's lines.
			Play later = new Play(first.DataDir, "--no-ads");
			later.Do("wait 4");
			Assert.Contains("APPLICATIONMANAGER :: ENTER STATE Loading", later.Log);
		});

		[Fact]
		public void BackAndEscapeReturnToTheMainMenu() => Isolated.Run(() => {
			Play play = Menu(0, "--no-ads");
			play.Do("click gatchaButton", "wait 2");
			// The back button and the Escape key both return to the main menu; after Escape the
			// gatcha manager is gone from the scene.
			Assert.Contains("screen MainMenu", play.Do("click backToMenuButton", "wait 3", "screen"));
			play.Do("click gatchaButton", "wait 2");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<GatchaMenuManager>());
			Assert.Contains("screen MainMenu", play.Do("key Escape", "wait 3", "screen"));
			Assert.Null(UnityEngine.Object.FindObjectOfType<GatchaMenuManager>());
		});
	}
}
