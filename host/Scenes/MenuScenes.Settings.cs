using System;
using System.Collections.Generic;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.gallery;
using telvivik.fluffyfall.game;
using telvivik.fluffyfall.luckyspin;
using telvivik.fluffyfall.reward;
using telvivik.fluffyfall.themes;
using telvivik.fluffyfall.ui;
using UnityEngine;
using UnityEngine.UI;

namespace host {
	public static partial class MenuScenes {
		/// <summary>The settings screen and its multi-state buttons.</summary>
		static GameObject SettingsScreen() {
			GameObject settings = Screen("SettingsMenu", null, typeof(SettingsMenuController));
			foreach (var button in new[] { Tuple.Create("fxButton", typeof(VolumeButton), 4), Tuple.Create("musicButton", typeof(VolumeButton), 4),
				Tuple.Create("notificationButton", typeof(NotificationsButton), 2), Tuple.Create("controlsButton", typeof(ControlsButton), 2),
				Tuple.Create("languageButton", typeof(LanguageButton), Enum.GetValues(typeof(Settings.Language)).Length) }) {
				GameObject go = SceneKit.Make(button.Item1, settings.transform, typeof(Image), typeof(Button), button.Item2);
				go.GetComponent(button.Item2).Set("button", go.GetComponent<Button>()).Set("images", new List<Sprite>(new Sprite[button.Item3]))
					.Set("frontColors", new List<Color>(new Color[button.Item3])).Set("backColors", new List<Color>(new Color[button.Item3]));
				settings.GetComponent<SettingsMenuController>().Set(button.Item1, go.GetComponent(button.Item2));
			}
			return settings;
		}

		/// <summary>The rainbow-day popup of the main menu.</summary>
		static GameObject RainbowPopup() {
			RainbowPopupManager rainbow = SceneKit.Make("RainbowPopupController", null, typeof(Image), typeof(CanvasGroup), typeof(RainbowPopupManager)).GetComponent<RainbowPopupManager>();
			GameObject rainbowDialog = SceneKit.Make("RainbowPopup", rainbow.transform, typeof(Canvas));
			rainbow.Set("dialogChild", rainbowDialog);
			Fill(rainbow, rainbowDialog.transform, "rainbowMessage", "rainbowConfirm", "dialogOk");
			return rainbow.gameObject;
		}
	}
}
