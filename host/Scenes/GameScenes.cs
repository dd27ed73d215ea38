/*
 * Builds the two game scenes from code. Register adds the tube prefab to Resources and maps the
 * names "Game" and "GameUI" to builder methods, which lay out objects and hand values to the game
 * components through chained Set calls. Game builds the world roots: the manager with the creature
 * and camera rig, the tube and gold pools, the score steps and the flames. GameUI builds two root
 * screens, the HUD (with the pause panel, effects, mission banners and challenge panels) and the
 * end menu. Each builder ends by passing its root objects to Wire.
 */
using System.Collections.Generic;
using telvivik.fluffyfall.camera;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.game;
using telvivik.fluffyfall.ui;
using UnityEngine;
using UnityEngine.UI;
using static host.SceneKit;

namespace host {
	/// <summary>
	/// The game scenes (Resources/Scenes/GameScenes): "Game", the world of a run (GameManager and its rig, tubes, gold,
	/// fire steps), and "GameUI", the HUD and the end screen. The tube and coin templates are prefabs; the tube is
	/// loadable at "Prefabs/Tube" for the gameplay setups' tube entries.
	/// </summary>
	public static partial class GameScenes {
		/// <summary>
		/// Each tube spans 40 units along -y. With this value the coin spot sits at local y -20 and
		/// the next tube's spot at -40.
		/// </summary>
		const float TubeLength = 40f;

		public static void Register() {
			// The tube prefab is built once, when Register is called, not on each scene load.
			Resources.Add("Prefabs/Tube", Tube());
			// The builders ignore the scene argument and build the whole scene again on every
			// load.
			Engine.SceneBuilders["Game"] = scene => Game();
			Engine.SceneBuilders["GameUI"] = scene => GameUI();
		}

		/// <summary>A blank tube: a wall that spins if the gameplay says so, a coin spot halfway down its axis, the next tube's spot at its end.</summary>
		static Tube Tube() {
			// The component is captured inside the builder callback. A null tube is returned
			// unless Engine.Prefab runs the builder before it returns.
			Tube tube = null;
			Engine.Prefab("Tube", root => {
				tube = root.AddComponent<Tube>();
				Make("Walls", root.transform, typeof(RotateTube));
				Transform coin = Add<Transform>("CoinPlaceholder", root.transform);
				coin.localPosition = Vector3.down * (TubeLength / 2);
				tube.nextTubePosition = Add<Transform>("NextTubePosition", root.transform);
				tube.nextTubePosition.localPosition = Vector3.down * TubeLength;
				// The size set here is the same constant used for both spot offsets, so the tube's
				// length and its placeholders stay consistent.
				tube.Set("size", TubeLength).Set("coinPlaceholders", new List<Transform> { coin });
			});
			return tube;
		}

		static GoldCollider Coin() {
			GoldCollider coin = null;
			Engine.Prefab("Gold", root => {
				coin = root.AddComponent<GoldCollider>();
				// A trigger sphere with radius 2, so the creature collects the coin by passing
				// within that distance of its centre without bouncing off it.
				SphereCollider trigger = root.AddComponent<SphereCollider>();
				trigger.isTrigger = true;
				trigger.radius = 2f;
				// The template itself is deactivated, so it never acts as a coin in the scene.
				root.SetActive(false);
			});
			return coin;
		}

		static void Game() {
			// GameManager and IceManager share one object, which also parents the creature and
			// camera rig.
			GameObject manager = Make("GameManager", null, typeof(GameManager), typeof(IceManager));
			manager.GetComponent<GameManager>()
				.Set("pregameGameplay", Asset<GameplaySetup>("Gameplay/PregameGameplay"))
				.Set("gameplaySetup", Asset<GameplaySetup>("Gameplay/GameplaySetup"))
				.Set("startGameDelay", 0.5f).Set("fogDistanceStartup", 30f).Set("fogDistanceGame", 100f).Set("fogAnimationTime", 1f);
			manager.GetComponent<IceManager>().Set("IceFadeInTime", 0.3f).Set("IceFadeOutTime", 3f);

			// The creature: its body follows the pointer and falls; the bones trail it.
			GameObject fluffy = Make("Fluffy", manager.transform, typeof(Rigidbody), typeof(SphereCollider), typeof(AudioSource),
				typeof(FluffyAppearanceController), typeof(FluffyGameController), typeof(FluffyIdleController), typeof(FluffyManager));
			Make("Body", fluffy.transform, typeof(SkinnedMeshRenderer));
			List<Rigidbody> bones = new List<Rigidbody>();
			// Builds Bone1 and Bone2. The single list instance is handed to both the game
			// controller and the idle controller, so both work on the same bones.
			for (int i = 1; i <= 2; i++) {
				bones.Add(Make("Bone" + i, fluffy.transform, typeof(Rigidbody), typeof(BoneColliderHandler)).GetComponent<Rigidbody>());
			}
			// A prefab template, passed as a template rather than an object placed in the scene.
			GameObject collisionFx = Engine.Prefab("CollisionFx", root => {
				root.AddComponent<ParticleSystem>();
				root.AddComponent<AudioSource>();
			});
			FluffyGameController controller = fluffy.GetComponent<FluffyGameController>();
			controller.Set("bones", bones).Set("collisionDistance", 1f).Set("collisionFxTemplate", collisionFx.GetComponent<ParticleSystem>())
				.Set("fluffyHitSounds", new List<AudioClip> { new AudioClip() }).Set("fluffyDeathSounds", new List<AudioClip> { new AudioClip() });
			fluffy.GetComponent<FluffyIdleController>().Set("bones", bones).Set("timeToIdle", 0.5f).idleDrag = 1f;
			fluffy.GetComponent<FluffyAppearanceController>().Set("DisparitionTimeOut", 0.5f).Set("burnDeathDelay", 1f).Set("laserDeathDelay", 1f);

			// The camera rig follows the creature from above.
			GameObject rig = Make("CameraRig", manager.transform, typeof(CameraFollow), typeof(CameraShakerManager));
			// Unity's Camera.main looks up the camera by the "MainCamera" tag, so this tag is what
			// makes this camera the main one.
			Make("Camera", rig.transform, typeof(Camera)).tag = "MainCamera";
			rig.GetComponent<CameraFollow>().Set("target", fluffy.transform).Set("smoothTime", 0.1f);
			// This is a plain field, so it is assigned directly instead of through Set.
			rig.GetComponent<CameraShakerManager>().fgc = controller;

			// Tubes are laid from the origin downwards; unused ones and pooled coins wait far above.
			TubesPool tubes = Add<TubesPool>("TubesPool");
			Transform poolPos = Add<Transform>("poolPos", tubes.transform);
			// Unused tubes park 1000 units above the origin. Tubes are laid from the origin
			// downwards, so parked ones are far from the play area.
			poolPos.position = Vector3.up * 1000f;
			tubes.Set("poolPos", poolPos).Set("firstTubePos", Add<Transform>("firstTubePos", tubes.transform))
				.Set("possibleRotations", new List<int> { 0, 90, 180, 270 });
			GoldPooling gold = Add<GoldPooling>("GoldPooling");
			gold.transform.position = Vector3.up * 1000f;
			// The pool starts with 5 coins copied from the inactive Coin template.
			gold.Set("goldTemplate", Coin()).Set("goldStartNumber", 5);

			GameObject steps = Make("ScoreStepsManager", null, typeof(ScoreStepsManager));
			steps.GetComponent<ScoreStepsManager>().Set("scoreSteps", Asset<ScoreSteps>("Gameplay/ScoreSteps"));
			GameObject flames = Make("AmbianceFlammes", null, typeof(AmbianceFlammesManager));
			MenuScenes.Shadow(manager.transform, fluffy);
			// These five objects are all the roots built here. Only TubesPool and GoldPooling are
			// made through Add with no parent.
			Wire(manager, tubes.gameObject, gold.gameObject, steps, flames);
		}

		/// <summary>A screen: a Canvas with its CanvasGroup and the controller.</summary>
		static GameObject Screen(string name, Transform parent, params System.Type[] components) {
			// Canvas and CanvasGroup are added first, then the extra components in the order
			// given.
			GameObject go = Make(name, parent, typeof(Canvas), typeof(CanvasGroup));
			foreach (System.Type type in components) go.AddComponent(type);
			return go;
		}

		/// <summary>What an end-screen big button shows: translation keys of its texts.</summary>
		static BigButton.BigButtonData Data(string mainText, string subText) {
			// Colors are fixed: white main and secondary text, black shadow.
			return new BigButton.BigButtonData { mainText = mainText, subText = subText, mainColor = Color.white, secondaryColor = Color.white, shadowColor = Color.black };
		}

		/// <summary>A settings button: one look for each of its states.</summary>
		static T StateButton<T>(string name, Transform parent, int states) where T : Component {
			// Each list is sized to the state count and holds only default entries. Four states
			// give four null sprites and four zeroed colors.
			GameObject go = Make(name, parent, typeof(Image), typeof(Button), typeof(T));
			return go.GetComponent<T>().Set("button", go.GetComponent<Button>()).Set("images", new List<Sprite>(new Sprite[states]))
				.Set("frontColors", new List<Color>(new Color[states])).Set("backColors", new List<Color>(new Color[states]));
		}

		/// <summary>A full-screen effect: a RawImage with a material of its own, and the effect's component.</summary>
		static RawImage Effect(string name, Transform parent, params System.Type[] components) {
			RawImage image = Make(name, parent, components).AddComponent<RawImage>();
			image.material = new Material(Shader.Find("UI/Effect"));
			return image;
		}

		static void GameUI() {
			// The pause panel below is itself a Screen, so it is a nested Canvas, and the runner's
			// screen command prints it as a separate screen.
			GameObject hud = Screen("GameMenu", null, typeof(Animator), typeof(GameMenuController));
			Transform h = hud.transform;
			GameObject pause = Screen("pausePanel", h, typeof(PauseScreenController));
			pause.GetComponent<PauseScreenController>().Set("fxButton", StateButton<VolumeButton>("fxButton", pause.transform, 4))
				.Set("musicButton", StateButton<VolumeButton>("musicButton", pause.transform, 4))
				.Set("controlButton", StateButton<ControlsButton>("controlButton", pause.transform, 2));
			GameObject fire = Make("fireManager", h, typeof(Animator), typeof(ScoreFlammesManager));
			Make("flammesScore", fire.transform, typeof(Text));
			fire.GetComponent<ScoreFlammesManager>().Set("flamesImage", Effect("flamesImage", fire.transform));
			// RGBA tints: a blue pair for normal runs and a purple pair for challenge runs.
			RawImage water = Effect("waterEffect", h, typeof(WaterEffect));
			water.GetComponent<WaterEffect>().Set("rawImage", water).Set("slideOutTime", 0.3f)
				.Set("normal0", new Color(0.1f, 0.4f, 0.8f, 1f)).Set("normal1", new Color(0.2f, 0.6f, 1f, 1f))
				.Set("challenge0", new Color(0.4f, 0.1f, 0.6f, 1f)).Set("challenge1", new Color(0.6f, 0.3f, 0.9f, 1f));
			RawImage tint = Effect("screenEffect", h, typeof(ScreenEffectManager), typeof(VignettingDebugStart));
			tint.GetComponent<ScreenEffectManager>().rawImage = tint;
			// The mission banner (its texts, the in-run counter shown while progressing) and the mission-complete banner.
			MissionStartGameUI mission = Make("missionUI", h, typeof(Animator), typeof(MissionStartGameUI)).GetComponent<MissionStartGameUI>();
			// This first Fill creates ingameProgressGO. The next line fetches it to parent its own
			// texts, so the two calls must stay in this order.
			MenuScenes.Fill(mission, mission.transform, "missionText", "progressText", "objectiveText", "ingameProgressGO");
			MenuScenes.Fill(mission, mission.Get<GameObject>("ingameProgressGO").transform, "ingameProgressText", "ingameObjectiveText");
			// The mission-complete panel is a child of the mission banner and reuses the
			// best-score panel component.
			mission.Set("missionCompletePanel", Make("missionCompletePanel", mission.transform, typeof(Animator), typeof(BestScorePanelManager)).GetComponent<BestScorePanelManager>());
			// Pause, unpause, restart and quit are split between the HUD and the pause panel. Only
			// pauseButton stays on the HUD itself.
			hud.GetComponent<GameMenuController>()
				.Set("gameMenuAnimator", hud.GetComponent<Animator>())
				.Set("hintPanel", Make("hintPanel", h, typeof(Animator)))
				.Set("missionUI", mission)
				.Set("bestScoreBanner", Make("bestScoreBanner", h, typeof(Animator), typeof(BestScorePanelManager)).GetComponent<BestScorePanelManager>())
				.Set("fireManager", fire.GetComponent<ScoreFlammesManager>())
				.Set("pausePanel", pause.GetComponent<PauseScreenController>())
				.Set("pauseButton", Add<Button>("pauseButton", h))
				.Set("unpauseButton", Add<Button>("unpauseButton", pause.transform))
				.Set("restartButton", Add<Button>("restartButton", pause.transform))
				.Set("quitButton", Add<Button>("quitButton", pause.transform))
				.Set("waterEffect", water.GetComponent<WaterEffect>())
				.Set("sem", tint.GetComponent<ScreenEffectManager>())
				.Set("addGoldAnimationTime", 0.05f);

			// The end menu is a second root screen beside the HUD, not a child of it.
			GameObject end = Screen("EndMenu", null, typeof(Animator), typeof(AudioSource), typeof(EndMenuController));
			EndMenuController endMenu = end.GetComponent<EndMenuController>().Set("endMenuAnimator", end.GetComponent<Animator>())
				.Set("buttonAnimationTime", 0.2f).Set("buttonStartAnimationDelay", 0.3f).Set("secondaryButtonDelay", 0.2f);
			foreach (string button in new[] { "mainBigButton", "secondaryBigButton", "mainMissionBigButton", "secondaryMissionBigButton" }) {
				GameObject big = Make(button, end.transform, typeof(Image), typeof(Button), typeof(BigButton));
				endMenu.Set(button, big.GetComponent<BigButton>().Set("button", big.GetComponent<Button>()));
				// Only the mission buttons show a progress bar.
				GameObject bar = Make("progressBar", big.transform);
				MenuScenes.Fill(big.GetComponent<BigButton>(), bar.transform, "progressionText", "objectiveText");
				// The case-sensitive "Mission" matches only mainMissionBigButton and
				// secondaryMissionBigButton. The bar and its texts are still built for all four
				// buttons.
				bar.SetActive(button.Contains("Mission"));
			}
			endMenu.Set("dailyRewardButtonData", Data("DAILY REWARD", "EVERY DAY")).Set("EarnGoldButtonData", Data("EARN A PRIZE", "WATCH AN AD"))
				.Set("gatchaButton", Data("GATCHA", "GET A NEW FLUFFY")).Set("gatchaRainbowButton", Data("GATCHA", "GET A NEW FLUFFY"))
				.Set("timeToReward", Data("DAILY REWARD", "AVAILABLE IN X")).Set("goldToGatcha", Data("GATCHA", "X GOLDS TO GATCHA"))
				.Set("missionCompletionStatus", Data("", "")).Set("switchMissionButton", Data("SWITCH MISSION", "WATCH AN AD"))
				.Set("missionCompleteButton", Data("MISSION COMPLETE", "CLAIM")).Set("mewMissionButton", Data("NEW MISSION", "WATCH AN AD"))
				.Set("timeToMissionButton", Data("NEW MISSION", "AVAILABLE IN X"));
			// The challenge panels hang under the HUD, so they show and hide with it.
			ChallengeHUD(h);
			Wire(hud, end);
		}
	}
}
