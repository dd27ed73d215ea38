using telvivik.fluffyfall.luckyspin;
using telvivik.fluffyfall.reward;
using telvivik.fluffyfall.ui;
using UnityEngine;
using UnityEngine.UI;

namespace host {
	public static partial class MenuScenes {
		/// <summary>The wheel's eight slots: slot i sits at i x 45 degrees, where the arrow reads it; the first-run spin always stops on slot 6.</summary>
		static readonly SpinReward[] SpinSlots = { SpinReward.g20, SpinReward.g50, SpinReward.gatcha, SpinReward.g30, SpinReward.g60, SpinReward.g40, SpinReward.g100, SpinReward.g80 };

		/// <summary>The reward screens of the utils scene: gold won (with its coin burst) and the lucky spin.</summary>
		static void RewardScreens(Transform r) {
			WinRewardScreenController win = Overlay<WinRewardScreenController>("WinRewardScreen", r, "activationGO", "goldRewardGO", "fluffyRewardGO", "buttonPanel");
			Fill(win, win.Get<GameObject>("buttonPanel").transform, "okButton", "doubleButton");
			win.Set("goldEffectDelay", 0.3f).Set("showButtonsDelay", 0.6f);
			// A coin: a root the burst turns and a sprite (its first child) that flies out.
			GameObject coin = Engine.Prefab("GoldPiece", piece => SceneKit.Make("coin", piece.transform, typeof(Image)));
			GoldEffect coins = SceneKit.Make("goldEffect", win.Get<GameObject>("goldRewardGO").transform, typeof(GoldEffect)).GetComponent<GoldEffect>();
			coins.Set("GoldPrefab", coin);
			Fill(coins, win.Get<GameObject>("goldRewardGO").transform, "goldText");
			win.Set("goldEffect", coins);

			LuckySpinScreenController screen = Overlay<LuckySpinScreenController>("LuckySpinScreen", r, "activationGO", "spinButton");
			screen.Set("timeBeforeReward", 0.5f).Set("hideDelay", 0.5f);
			GameObject wheel = SceneKit.Make("luckySpin", screen.Get<GameObject>("activationGO").transform, typeof(AudioSource), typeof(LuckySpinManager));
			LuckySpinManager spin = wheel.GetComponent<LuckySpinManager>();
			GameObject[] slots = new GameObject[SpinSlots.Length];
			for (int i = 0; i < slots.Length; i++) {
				slots[i] = SceneKit.Make("slot" + i, wheel.transform);
				slots[i].transform.localEulerAngles = new Vector3(0f, 0f, 45f * i);
				SceneKit.Add<Text>("label", slots[i].transform).text = SpinSlots[i] == SpinReward.gatcha ? "Gatcha" : (int)SpinSlots[i] + " G";
			}
			GameObject pivot = SceneKit.Make("GlowPivot", wheel.transform);
			spin.Set("rewards", new System.Collections.Generic.List<SpinReward>(SpinSlots)).Set("rewardsUI", slots)
				.Set("highlightColor", Color.yellow).Set("spinTotalTime", 4f).Set("minTurns", 3).Set("hoverScale", 1.3f);
			spin.arrow = new[] { SceneKit.Make("arrow", wheel.transform, typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>() };
			spin.GlowPivot = pivot;
			spin.Glow = SceneKit.Add<Image>("Glow", pivot.transform);
			// Fast at first, easing to a stop on the chosen angle (the curve ends at 1 with a flat tangent).
			spin.speedCurve = new AnimationCurve(new Keyframe(0f, 0f, 3f, 3f), new Keyframe(1f, 1f, 0f, 0f));
		}
	}
}
