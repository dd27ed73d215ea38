using System;
using System.Collections.Generic;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.gatcha;
using telvivik.fluffyfall.ui;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace host {
	public static partial class MenuScenes {
		/// <summary>The settings screen: its tab of settings (multi-state buttons, sign-in, links, reset, credits), the credits tab, back.</summary>
		static GameObject SettingsScreen() {
			GameObject settings = Screen("SettingsMenu", null, typeof(SettingsMenuController));
			SettingsMenuController controller = settings.GetComponent<SettingsMenuController>();
			Transform tab = SceneKit.Make("settingsTab", settings.transform).transform;
			controller.Set("settingsTab", tab.gameObject);
			foreach (var button in new[] { Tuple.Create("fxButton", typeof(VolumeButton), 4), Tuple.Create("musicButton", typeof(VolumeButton), 4),
				Tuple.Create("notificationButton", typeof(NotificationsButton), 2), Tuple.Create("controlsButton", typeof(ControlsButton), 2),
				Tuple.Create("languageButton", typeof(LanguageButton), Enum.GetValues(typeof(Settings.Language)).Length) }) {
				GameObject go = SceneKit.Make(button.Item1, tab, typeof(Image), typeof(Button), button.Item2);
				go.GetComponent(button.Item2).Set("button", go.GetComponent<Button>()).Set("images", new List<Sprite>(new Sprite[button.Item3]))
					.Set("frontColors", new List<Color>(new Color[button.Item3])).Set("backColors", new List<Color>(new Color[button.Item3]));
				controller.Set(button.Item1, go.GetComponent(button.Item2));
			}
			Fill(controller, tab, "restorePurchasesButton", "gameCenterButton", "googlePlayGamesButton", "googlePlayGamesSignOutButton", "achievementsButton",
				"leaderboardButton", "resetButton", "creditsButton", "twitter", "facebook", "cyveTra");
			Fill(controller, settings.transform, "creditsTab", "backButton");
			return settings;
		}

		/// <summary>The rainbow-day popup, kept with the shared UI: the main menu and the gatcha's rainbow button show it.</summary>
		static void RainbowPopup(Transform parent) {
			RainbowPopupManager rainbow = SceneKit.Make("RainbowPopupController", parent, typeof(Image), typeof(CanvasGroup), typeof(RainbowPopupManager)).GetComponent<RainbowPopupManager>();
			GameObject rainbowDialog = SceneKit.Make("RainbowPopup", rainbow.transform, typeof(Canvas));
			rainbow.Set("dialogChild", rainbowDialog);
			Fill(rainbow, rainbowDialog.transform, "rainbowMessage", "rainbowConfirm", "dialogOk");
		}

		/// <summary>The gatcha's rainbow button: its label counts down to the next rainbow day or to the end of today's.</summary>
		internal static void RainbowButton(Transform parent) {
			GatchaRainbowButton rainbow = SceneKit.Make("rainbowButton", parent, typeof(Image), typeof(Button), typeof(GatchaRainbowButton)).GetComponent<GatchaRainbowButton>();
			rainbow.Set("button", rainbow.GetComponent<Button>()).Set("text", SceneKit.Add<Text>("rainbowText", rainbow.transform));
		}

		/// <summary>
		/// AudioManager's music and its mixer: three tracks (the code loops the menu and end ones at 12.79 s, the game one
		/// at 153.59 s), one mixer whose groups are the music (menu, game, end), the effects, the in-game effects and the buttons.
		/// </summary>
		static void Sound(AudioManager audio) {
			AudioMixer mixer = new AudioMixer { name = "Mixer" };
			Func<string, AudioMixerGroup> group = name => new AudioMixerGroup { name = name, audioMixer = mixer };
			audio.MainMenuMusic = new AudioClip { name = "MainMenuMusic", length = 13f };
			audio.GameMenuMusic = new AudioClip { name = "GameMusic", length = 154f };
			audio.EndMenuMusic = new AudioClip { name = "EndMusic", length = 13f };
			audio.MusicAudioMixerGroup = group("Music");
			audio.mixerMainMenu = group("MainMenu");
			audio.mixerGameLoop = group("GameLoop");
			audio.mixerEndGame = group("EndGame");
			audio.FxAudioMixerGroup = group("Fx");
			audio.inGameFxAudioMixerGroup = group("InGameFx");
			audio.Set("buttonsMixer", group("Buttons"));
			audio.GameTransitionSpeed = 1f;
			audio.EndTransitionSpeed = 1f;
		}
	}
}
