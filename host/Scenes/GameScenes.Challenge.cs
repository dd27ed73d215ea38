using telvivik.fluffyfall.challenges.ui;
using UnityEngine;
using UnityEngine.UI;
using static host.SceneKit;

namespace host {
	public static partial class GameScenes {
		/// <summary>
		/// The challenge panels of the game HUD: the offer (free, ad or next-try button, each with its countdown), the
		/// objective with the points left, the won panel and the failed panel with its free and ad retries.
		/// </summary>
		static void ChallengeHUD(Transform hud) {
			ChallengeGameplayHUD challenge = Add<ChallengeGameplayHUD>("challengeHUD", hud);
			Transform c = challenge.transform;
			GameObject offers = Make("challengeButtonParent", c, typeof(Animator));
			Transform outPos = Add<Transform>("challengeButtonOutPos", c);
			outPos.localPosition = Vector3.left * 600f;
			GameObject failed = Hidden("endPanelFailed", c), won = Hidden("endPanelWon", c), objective = Hidden("objectivePanel", c, typeof(Animator));
			Add<Text>("failedText", failed.transform).text = "Challenge failed";
			Add<Text>("wonText", won.transform).text = "Challenge won!";
			ChallengeGameplayHUD.ChallengeButton nextTry = Offer("challengeNoAdsPanel", "nextTryButton", offers.transform);
			nextTry.button.interactable = false;
			challenge.Set("challengeButtonParent", offers).Set("buttonEffect", offers.GetComponent<Animator>()).Set("challengeButtonOutPos", outPos)
				.Set("challengeButton", Offer("challengePanel", "challengeButton", offers.transform))
				.Set("challengeButtonAds", Offer("challengeAdsPanel", "challengeAdsButton", offers.transform))
				.Set("challengeButtonNoAds", nextTry)
				.Set("endPanelFailed", failed).Set("endPanelWon", won).Set("objectivePanel", objective)
				.Set("objectiveAnimator", objective.GetComponent<Animator>()).Set("objectivePanelOutDelay", 2f)
				.Set("retryButton", Add<Button>("retryButton", failed.transform)).Set("retryTimeImage", Add<Image>("retryTimeImage", failed.transform))
				.Set("retryButtonNoAd", Add<Button>("retryButtonNoAd", failed.transform)).Set("retryTimeImageNoAd", Add<Image>("retryTimeImageNoAd", failed.transform));
			MenuScenes.Fill(challenge, objective.transform, "objectiveChallengeName", "objectiveChallengeDescription", "objectiveChallengeScore");
			objective.GetComponent<Animator>().AddState("CHALLENGE_DISPLAY", 0f, ScriptableObject.CreateInstance<SlidesOut>(), "Display");
		}

		/// <summary>The objective panel's shown state: leaving it, the panel slides out of view.</summary>
		class SlidesOut : StateMachineBehaviour {
			public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
				animator.gameObject.SetActive(false);
			}
		}

		static GameObject Hidden(string name, Transform parent, params System.Type[] components) {
			GameObject go = Make(name, parent, components);
			go.SetActive(false);
			return go;
		}

		/// <summary>An offer: its panel (hidden until offered), its button, texts and countdown image.</summary>
		static ChallengeGameplayHUD.ChallengeButton Offer(string panel, string button, Transform parent) {
			Transform p = Hidden(panel, parent).transform;
			return new ChallengeGameplayHUD.ChallengeButton { panel = p.gameObject, button = Make(button, p, typeof(Image), typeof(Button)).GetComponent<Button>(),
				title = Add<Text>("title", p), subtitle = Add<Text>("subtitle", p), reward = Add<Text>("reward", p), time = Add<Image>("time", p) };
		}
	}
}
