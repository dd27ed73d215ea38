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
		/// <summary>The reward screens of the utils scene: gold won and the lucky spin.</summary>
		static void RewardScreens(Transform r) {
			WinRewardScreenController win = Overlay<WinRewardScreenController>("WinRewardScreen", r, "activationGO", "okButton", "doubleButton", "buttonPanel", "goldRewardGO", "fluffyRewardGO");
			GoldEffect coins = SceneKit.Make("goldEffect", win.Get<GameObject>("goldRewardGO").transform, typeof(GoldEffect)).GetComponent<GoldEffect>();
			coins.Set("GoldPrefab", Engine.Prefab("GoldPiece", piece => SceneKit.Make("coin", piece.transform, typeof(Image))));
			Fill(coins, coins.transform, "goldText");
			win.Set("goldEffect", coins);
			LuckySpinScreenController spin = Overlay<LuckySpinScreenController>("LuckySpinScreen", r, "activationGO", "spinButton");
			spin.Set("luckySpin", SceneKit.Make("luckySpin", spin.transform, typeof(LuckySpinManager)).GetComponent<LuckySpinManager>());
		}
	}
}
