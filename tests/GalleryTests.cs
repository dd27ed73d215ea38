/*
 * Plays the gallery reached from the main menu and checks what it shows and saves. FirstStart
 * makes a first start that sets the first-run flag off, adds gold and owned skins, marks the
 * calendar claimed today and quits; Menu then starts again on that folder and waits on the main
 * menu. Tests click, press, release and drag named UI objects through Play.Do and read the dumped
 * screen text. They check the focused skin through GalleryWorldManager, private fields through
 * host.SceneKit.Get, and ownership, gold and log lines through the save and Play.Log.
 */
using System;
using quarefen.core;
using quarefen.talvetia.commons;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.gallery;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;
using telvivik.fluffyfall.ui;
using Xunit;

namespace tests {
	/// <summary>The gallery from the main menu: browse, preview, select and play, buy with gold, buy in the store, back.</summary>
	public class GalleryTests {
		static SaveService Saves => Services.GetService<SaveService>();
		/// <summary>
		/// Find returns null when no skin has that name.
		/// </summary>
		static Skin Skin(string name) => DataManager.Instance.Skins.skins.Find(s => s.name == name);
		static GalleryWorldManager World => UIManager.Instance.Gallery.GalleryWorld;
		/// <summary>
		/// The value of the gallery's isInPreview field is unboxed, which throws if it is not a
		/// bool.
		/// </summary>
		static bool InPreview => (bool)host.SceneKit.Get(UIManager.Instance.Gallery, "isInPreview");

		/// <summary>A first start, marked as done (first run over, calendar claimed today), with that gold and these skins owned (new); returns its data folder.</summary>
		static string FirstStart(int gold, string[] owned, params string[] args) {
			Play first = Play.Consented(args);
			Saves.Global.content.FTUE = false;
			Saves.SaveGlobal(() => { });
			Saves.Save.AddGold(gold);
			foreach (string name in owned) Saves.Save.AddSkin(Skin(name), false, false);
			// Claimed today, so no calendar is due and the later start lands on the main menu.
			Saves.Save.UpdateLastClaimDate(DateTime.Now);
			Saves.SaveGame(ok => { });
			first.Do("quit");
			return first.DataDir;
		}

		/// <summary>A later start on the main menu (in the same load context as the first).</summary>
		static Play Menu(int gold, string[] owned, params string[] args) {
			Play later = new Play(FirstStart(gold, owned, args), args);
			later.Do("wait 4");
			return later;
		}

		[Fact]
		public void BrowseFollowsTheFocusedSkinAndTheThemeStrip() => Isolated.Run(() => {
			Play play = Menu(0, new[] { "Bouncy" }, "--no-ads");
			Saves.Save.SetCurrentSkin(Skin("Bouncy").guid);
			// Adding goldProbaUp makes the description append "More gold coins". The change is
			// made to the shared skin data and lasts for the rest of this run.
			Skin("Bouncy").attributes.Add(telvivik.fluffyfall.skins.Attribute.goldProbaUp);
			string opened = play.Do("click galleryButton", "wait 2", "screen");
			Assert.Equal("Bouncy", World.FocusedSkin.name);
			Assert.Contains("text fluffyName: Bouncy", opened);
			Assert.Contains("text descriptionName: Bouncy: bounces off the walls / More gold coins", opened);
			// 2/5 with only Bouncy added: the counter includes one more skin owned from the start.
			Assert.Contains("text fluffiesCounter: 2/5", opened);
			Assert.Contains("text rainbowCount: 0", opened);
			Assert.Contains("text themeCount: 2/2", opened);
			Assert.Contains("button selectButton", opened);
			// A drag of +500 on the control panel moves focus from Bouncy back to the previous
			// skin, Pinky.
			Assert.Contains("text fluffyName: Pinky", play.Do("drag 500 0 0.3 controlPanel", "wait 2", "screen"));
			Assert.Equal("Pinky", World.FocusedSkin.name);

			// A drag on the theme strip jumps to the fruit theme, focusing its first skin, Cherry.
			string fruits = play.Do("drag -300 0 0.5 themesPanel", "wait 4", "screen");
			Assert.Equal("Cherry", World.FocusedSkin.name);
			Assert.Contains("text fluffyName: Cherry", fruits);
			Assert.DoesNotContain("button selectButton", fruits);
			// Cherry costs 300 G and the save has none, so the gold buy button is shown but cannot
			// be pressed.
			Assert.Contains("button secondaryBuyButton (not interactable)", fruits);
			Assert.Contains("text buttonText: 300 G", fruits);
			string next = play.Do("drag -500 0 0.3 controlPanel", "wait 2", "screen");
			Assert.Equal("Lemon", World.FocusedSkin.name);
			Assert.Contains("text fluffyName: Lemon", next);
			// Lemon is offered only through the store button, with no gold price.
			Assert.Contains("button buyButton", next);
			Assert.DoesNotContain("button secondaryBuyButton", next);

			// Opened on a given skin (the gatcha's gallery button), through the main menu.
			play.Do("click backButton", "wait 2");
			// Opened from code, straight onto Lemon.
			ApplicationManager.Instance.OpenMainMenuToGallery(Skin("Lemon"));
			Assert.Contains("text fluffyName: Lemon", play.Do("wait 3", "screen"));
			Assert.Equal("Lemon", World.FocusedSkin.name);
		});

		[Fact]
		public void TapPreviewsTheCreatureAndTapOrBackLeavesIt() => Isolated.Run(() => {
			Play play = Menu(0, new string[0], "--no-ads");
			play.Do("click galleryButton", "wait 2");
			// The private items list and each item's itemDisplay are read to check which creatures
			// are shown.
			GalleryItems items = (GalleryItems)host.SceneKit.Get(World, "items");
			Func<GalleryItem, ItemDisplay> display = item => (ItemDisplay)host.SceneKit.Get(item, "itemDisplay");
			Assert.True(display(items.Items[1]).IsDisplayed);

			// A press and release with no move is a tap: it enters the preview and hides the other
			// items.
			play.Do("press controlPanel", "release", "wait 1");
			Assert.True(InPreview);
			Assert.False(display(items.Items[1]).IsDisplayed);
			FluffyTouchOrbit orbit = (FluffyTouchOrbit)host.SceneKit.Get(display(items.FocusedItem).Fluffy, "touchOrbit");
			Assert.True(orbit.enabled);
			play.Do("drag -200 0 0.3 controlPanel", "wait 1");
			// A drag during preview turns the orbit instead of changing the focus, which stays on
			// Pinky.
			Assert.NotEqual(0f, orbit.transform.localRotation.eulerAngles.y);
			Assert.Equal("Pinky", World.FocusedSkin.name);
			play.Do("press controlPanel", "release", "wait 1");
			Assert.False(InPreview);
			// Leaving the preview resets the orbit's rotation to 0.
			Assert.Equal(0f, orbit.transform.localRotation.eulerAngles.y);
			Assert.True(display(items.Items[1]).IsDisplayed);

			play.Do("press controlPanel", "release", "wait 1");
			Assert.True(InPreview);
			// Back leaves the preview but stays on the gallery screen.
			string back = play.Do("click backButton", "wait 1", "screen");
			Assert.False(InPreview);
			Assert.Contains("screen Gallery", back);
		});

		[Fact]
		public void SelectMakesTheSkinCurrentSavesAndPlays() => Isolated.Run(() => {
			Play play = Menu(0, new[] { "Bouncy" }, "--no-ads");
			// With no current skin chosen, focus starts on Pinky; a drag of -500 moves it to
			// Bouncy.
			play.Do("click galleryButton", "wait 2", "drag -500 0 0.3 controlPanel", "wait 2");
			Assert.Equal("Bouncy", World.FocusedSkin.name);
			play.Do("click selectButton", "wait 3");
			Assert.Equal("Bouncy", Saves.Save.Skin.name);
			// Selecting also moves the application into its Game state.
			Assert.Contains("APPLICATIONMANAGER :: ENTER STATE Game", play.Log);
			Assert.Same(Skin("Bouncy"), telvivik.fluffyfall.game.GameManager.Instance.Fluffy.Appearance.Skin);
			// The run's end saves it; a second start (without quitting the first) reads it back.
			play.Do("drag 10 0 0.1", "wait 1", "drag 1500 0 0.3", "wait 2");
			Assert.Contains("GAME MANAGER :: ENDGAME SAVE True", play.Log);
			// A second Play is started on the same folder without quitting the first, and it reads
			// the skin back from the saved file.
			new Play(play.DataDir, "--no-ads").Do("wait 4");
			Assert.Equal("Bouncy", Saves.Save.Skin.name);
		});

		[Fact]
		public void GoldBuysTheSkinAsShinyAndRevealsIt() => Isolated.Run(() => {
			// 300 gold is exactly Cherry's price, so the save is expected to hold 0 gold after the
			// purchase.
			Play play = Menu(300, new string[0], "--no-ads");
			string cherry = play.Do("click galleryButton", "wait 2", "drag -300 0 0.5 themesPanel", "wait 4", "screen");
			Assert.Equal("Cherry", World.FocusedSkin.name);
			Assert.Contains("button secondaryBuyButton", cherry);
			Assert.DoesNotContain("button secondaryBuyButton (not interactable)", cherry);
			string reveal = play.Do("click secondaryBuyButton", "wait 1", "screen");
			Assert.Equal(0, Saves.Save.Gold);
			Assert.True(Skin("Cherry").IsOwned);
			// A skin bought with gold is expected to be shiny.
			Assert.True(Skin("Cherry").IsShiny);
			Assert.Contains("SAVE GAME AFTER BUY WITH GOLD : True", play.Log);
			Assert.Contains("screen TurnaroundScreen", reveal);
			Assert.Contains("text skinName: Cherry", reveal);
			string after = play.Do("click okButton", "wait 1", "screen");
			Assert.DoesNotContain("screen TurnaroundScreen", after);
			Assert.Contains("text fluffiesCounter: 2/5", after);
			// The rainbow count includes the one shiny skin now owned.
			Assert.Contains("text rainbowCount: 1", after);
			Assert.Contains("button selectButton", after);
		});

		/// <summary>Each start in a fresh load context: the store's controller is static, kept by the first start's listener otherwise.</summary>
		[Fact]
		public void StoreBuyIsCancelledAndOfflineSaysNoInternet() {
			// The first run only builds the data folder, which the later runs reuse.
			Isolated.Run(() => Isolated.Carried = FirstStart(0, new string[0], "--no-ads"));
			Isolated.Run(() => {
				Play play = new Play(Isolated.Carried, "--no-ads");
				string bouncy = play.Do("wait 4", "click galleryButton", "wait 2", "drag -500 0 0.3 controlPanel", "wait 2", "screen");
				Assert.Equal("Bouncy", World.FocusedSkin.name);
				Assert.Contains("button buyButton", bouncy);
				string cancelled = play.Do("click buyButton", "wait 1", "screen");
				// The store cancels with "unpaid": the translated cancel message is shown, no
				// loading screen remains, and the skin stays unowned.
				Assert.Contains("[Purchasing] purchase of Bouncy cancelled: unpaid", play.Log);
				Assert.Contains("text dialogMessageText: " + DataManager.Instance.Translation["IAP CANCELED"], cancelled);
				Assert.DoesNotContain("screen loadingScreen", cancelled);
				Assert.False(Skin("Bouncy").IsOwned);
				Assert.Contains("screen MainMenu", play.Do("click dialogOk", "wait 1", "click backButton", "wait 2", "screen"));
			});
			Isolated.Run(() => {
				// With --offline the same buy shows the translated no-internet message instead.
				Play offline = new Play(Isolated.Carried, "--no-ads", "--offline");
				offline.Do("wait 4", "click galleryButton", "wait 2", "drag -500 0 0.3 controlPanel", "wait 2");
				string noInternet = offline.Do("click buyButton", "wait 1", "screen");
				Assert.Contains("text dialogMessageText: " + DataManager.Instance.Translation["NO INTERNET"], noInternet);
				Assert.False(Skin("Bouncy").IsOwned);
			});
		}

		[Fact]
		public void BackReturnsToTheMenuAndSeenSkinsAreNoLongerNew() => Isolated.Run(() => {
			Play play = Menu(0, new[] { "Bouncy" }, "--no-ads");
			Assert.True(Skin("Bouncy").IsNew);
			play.Do("click galleryButton", "wait 2", "drag -500 0 0.3 controlPanel", "wait 2");
			Assert.Equal("Bouncy", World.FocusedSkin.name);
			// Focusing a skin does not clear its new flag; leaving the gallery clears it and saves
			// the game.
			Assert.True(Skin("Bouncy").IsNew);
			string menu = play.Do("click backButton", "wait 2", "screen");
			Assert.Contains("screen MainMenu", menu);
			Assert.DoesNotContain("screen Gallery", menu);
			Assert.False(Skin("Bouncy").IsNew);
			Assert.Contains("SAVING GAME ON EXIT GALLERY True", play.Log);
		});
	}
}
