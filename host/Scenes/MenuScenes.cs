/*
 * Builds the menu-side scenes in code. Register maps each scene name to a builder. Each builder
 * makes root objects through SceneKit.Make and sets their components' fields by name. Boot, the
 * utils builder and the main menu builder then pass their roots to SceneKit.Wire, once every field
 * is set. Screen, Overlay, Fill and Creature are helpers that the partial files also call; Fill
 * reads each field's declared type by reflection to choose what object to create for it. Nested
 * Fill calls read back, through Get, an object an earlier Fill made, so their order matters.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using quarefen.scenesmanagement;
using quarefen.talvetia.commons;
using quarefen.tools.networking;
using telvivik.fluffyfall.ads;
using telvivik.fluffyfall.calendar;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.game;
using telvivik.fluffyfall.gallery;
using telvivik.fluffyfall.iap;
using telvivik.fluffyfall.intro;
using telvivik.fluffyfall.luckyspin;
using telvivik.fluffyfall.missions;
using telvivik.fluffyfall.notifications;
using telvivik.fluffyfall.rainbowday;
using telvivik.fluffyfall.reward;
using telvivik.fluffyfall.social;
using telvivik.fluffyfall.splash;
using telvivik.fluffyfall.themes;
using telvivik.fluffyfall.ui;
using telvivik.fluffyfall.world;
using UnityEngine;
using UnityEngine.UI;

namespace host {
	/// <summary>
	/// The boot scene, the utils scene, the menu UI scenes (main menu, gallery, calendar) and the intro.
	/// The UI, game and gatcha scene lists load Single, so what must live across them sits under a root whose own
	/// component keeps it (DontDestroyOnLoad): the services under ApplicationManager, the shared UI under AudioManager.
	/// </summary>
	public static partial class MenuScenes {
		public const string Utils = "Utils", MainMenu = "MainMenu", Gallery = "Gallery", Intro = "Intro", Calendar = "Calendar";

		/// <summary>
		/// Each lambda drops the scene argument; the name alone selects the builder.
		/// </summary>
		public static void Register() {
			Engine.SceneBuilders[Scenes.Boot] = scene => Boot();
			Engine.SceneBuilders[Utils] = scene => UtilsScene();
			Engine.SceneBuilders[MainMenu] = scene => MainMenuScene();
			Engine.SceneBuilders[Gallery] = scene => GalleryScene();
			Engine.SceneBuilders[Intro] = scene => IntroScene();
			Engine.SceneBuilders[Calendar] = scene => CalendarScene();
		}

		/// <summary>A screen hidden through its Canvas: a Canvas with its CanvasGroup and the given components.</summary>
		internal static GameObject Screen(string name, Transform parent, params Type[] components) {
			// Canvas and CanvasGroup come first, so the listed components are added to an object
			// that already has both.
			GameObject go = SceneKit.Make(name, parent, typeof(Canvas), typeof(CanvasGroup));
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		/// <summary>
		/// An overlay that shows itself by turning on (or scaling up) one child: that child, named and set as the
		/// field `shownField`, holds the Canvas and the named UI fields (buttons, texts, objects) of the component.
		/// </summary>
		internal static T Overlay<T>(string name, Transform parent, string shownField, params string[] uiFields) where T : Component {
			// For example, "WinRewardScreen" gives a root "WinRewardScreenController" that holds
			// T, and a child "WinRewardScreen" that holds the Canvas and the UI fields.
			GameObject root = SceneKit.Make(name + "Controller", parent, typeof(T));
			T component = root.GetComponent<T>();
			GameObject shown = SceneKit.Make(name, root.transform, typeof(Canvas));
			component.Set(shownField, shown);
			Fill(component, shown.transform, uiFields);
			return component;
		}

		/// <summary>Creates each named UI field of the component under the parent: a Button, a Text or a plain object.</summary>
		internal static void Fill(Component component, Transform parent, params string[] fields) {
			foreach (string field in fields) {
				Type type = null;
				// GetField with DeclaredOnly is asked at each level, from the runtime type up,
				// because a private field declared in a base class is not returned when the
				// derived type is asked; the search stops at the first level that declares the
				// name.
				for (Type t = component.GetType(); type == null && t != null; t = t.BaseType) {
					type = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.FieldType;
				}
				// A Button field gets an object with Image and Button, a Text field an object with
				// Text, and any other type an object with no extra components.
				GameObject go = type == typeof(Button) ? SceneKit.Make(field, parent, typeof(Image), typeof(Button))
					: SceneKit.Make(field, parent, type == typeof(Text) ? new[] { typeof(Text) } : new Type[0]);
				// GameObject and Transform fields receive the new object or its transform; any
				// other field type receives the component of that type from the new object, which
				// holds only the components chosen above.
				component.Set(field, type == typeof(GameObject) ? (object)go : type == typeof(Transform) ? go.transform : go.GetComponent(type));
			}
		}

		/// <summary>A creature: its look (on a body mesh), for the main menu, the reveal or the gallery.</summary>
		internal static GameObject Creature(string name, Transform parent, params Type[] components) {
			GameObject fluffy = SceneKit.Make(name, parent, typeof(FluffyAppearanceController));
			foreach (Type t in components) fluffy.AddComponent(t);
			// The face material goes on the controller, while the SkinnedMeshRenderer sits on the
			// "body" child.
			SceneKit.Make("body", fluffy.transform, typeof(SkinnedMeshRenderer));
			fluffy.GetComponent<FluffyAppearanceController>().Set("faceMaterial", SceneKit.Asset<Material>("Materials/FluffyFace"));
			return fluffy;
		}

		static void Boot() {
			GameObject app = SceneKit.Make("ApplicationManager", null, typeof(ApplicationManager));
			// Each service is its own child of ApplicationManager, named after its type, for
			// example "AdsManager".
			foreach (Type t in new[] { typeof(ScreenManager), typeof(AdsManager), typeof(FacebookManager), typeof(MissionsAndAchievementsManager),
				typeof(NotificationsManager), typeof(RainbowDayManager), typeof(InternetConnectivityChecker), typeof(ApplicationCloseHandler), typeof(RewardsManager) }) {
				SceneKit.Make(t.Name, app.transform, t);
			}
			// These lookups find the services made in the loop just above, so they must follow it.
			app.GetComponentInChildren<MissionsAndAchievementsManager>()
				.Set("missions", SceneKit.Asset<Missions>("Missions/Missions"))
				.Set("achievements", SceneKit.Asset<telvivik.fluffyfall.achievements.Achievements>("Missions/Achievements"));
			app.GetComponentInChildren<RewardsManager>().Set("rewardsData", SceneKit.Asset<Rewards>("Rewards/Rewards"));

			// DataManager and IAPManager are separate roots, not children of ApplicationManager,
			// and are each passed to Wire.
			GameObject data = SceneKit.Make("DataManager", null, typeof(DataManager));
			data.GetComponent<DataManager>().Set("skins", SceneKit.Asset<telvivik.fluffyfall.skins.FluffiesSkins>("Skins/FluffiesSkins"));
			GameObject iap = SceneKit.Make("IAPManager", null, typeof(IAPManager));
			iap.GetComponent<IAPManager>().Set("isIAPActivated", true);

			GameObject loading = SceneKit.Make("LoadingScreen", null, typeof(LoadingScreenController));
			Image splash = SceneKit.Make("splash", loading.transform, typeof(Canvas), typeof(Image)).GetComponent<Image>();
			// FadeImages holds the same splash Image that "splash" carries.
			loading.GetComponent<LoadingScreenController>().Set("splash", splash.gameObject).Set("FadeImages", new[] { splash });

			GameObject process = SceneKit.Make("SplashProcess", null, typeof(SplashProcessNoCloud));
			// Each consent popup is a Screen under SplashProcess with its accept button, then
			// deactivated so it starts out of view.
			foreach (Type popup in new[] { typeof(ConsentPopup), typeof(GDPRPopup) }) {
				GameObject go = Screen(popup.Name, process.transform, popup);
				Fill(go.GetComponent(popup), go.transform, "acceptButton");
				go.SetActive(false);
			}

			// The game and gatcha scene lists come through Resources.Load directly, while the
			// other three go through SceneKit.Asset.
			app.GetComponent<ApplicationManager>().Set("splashTime", 1f)
				.Set("splashProcessNoCloud", process.GetComponent<SplashProcessNoCloud>())
				.Set("loadingScreen", loading.GetComponent<LoadingScreenController>())
				.Set("utilsScenes", SceneKit.Asset<SceneList>("Scenes/UtilsScenes"))
				.Set("UIScenes", SceneKit.Asset<SceneList>("Scenes/UIScenes"))
				.Set("introScenes", SceneKit.Asset<SceneList>("Scenes/IntroScenes"))
				.Set("gameScenes", Resources.Load<SceneList>("Scenes/GameScenes"))
				.Set("GatchaScenes", Resources.Load<SceneList>("Scenes/GatchaScenes"));
			// Wire comes last, after every field on these roots has been set.
			SceneKit.Wire(app, data, iap, loading, process);
		}

		/// <summary>The UI every part uses (popups, transitions, reward screens, reveal, rating, camera), kept under AudioManager.</summary>
		static void UtilsScene() {
			GameObject root = SceneKit.Make("Utils", null, typeof(AudioManager));
			Transform r = root.transform;
			SceneKit.Make("UIManager", r, typeof(UIManager));

			// The loading screen is filled and stored on PopupController while active, then turned
			// off; Tools later finds it by the path "Popups/loadingScreen", so these names must
			// stay as they are.
			GameObject popups = SceneKit.Make("Popups", r, typeof(PopupController));
			SceneKit.Make("dimmer", popups.transform, typeof(Image));
			GameObject loading = SceneKit.Make("loadingScreen", popups.transform, typeof(Canvas));
			Fill(popups.GetComponent<PopupController>(), loading.transform, "loadingMessage", "cancelLoading");
			popups.GetComponent<PopupController>().Set("loadingScreen", loading).Set("popupTemplate", PopupTemplate());
			loading.SetActive(false);

			GameObject transition = SceneKit.Make("TransitionPanel", r, typeof(TransitionPanelManager));
			GameObject black = SceneKit.Make("BlackPanel", transition.transform, typeof(Animator), typeof(BlackTransitionHandler));
			// Animator events call methods by name on the components of the same object, so
			// "TriggerAnimationEndEvent" must match a method on BlackPanel's components.
			black.GetComponent<Animator>().AddEvent("Black", 0.5f, "TriggerAnimationEndEvent");

			GameObject camera = SceneKit.Make("UICamera", r, typeof(UICamera), typeof(AudioListener));
			// The MainMenuCamera tag makes this the camera that Camera.main returns.
			SceneKit.Make("Camera", camera.transform, typeof(Camera)).tag = "MainCamera";

			RateMeUI rate = SceneKit.Make("RateMeController", r, typeof(Image), typeof(CanvasGroup), typeof(RateMeUI)).GetComponent<RateMeUI>();
			GameObject dialog = SceneKit.Make("RateMe", rate.transform, typeof(Canvas));
			rate.Set("dialogChild", dialog);
			Fill(rate, dialog.transform, "storeButton", "cancelButton");

			Overlay<BestScoreOverlayController>("BestScoreOverlay", r, "activationGO", "okButton", "shareButton", "scoreText", "buttonPanel");
			RewardScreens(r);
			GameObject turnaround = Screen("TurnaroundScreen", r, typeof(TurnaroundScreenController));
			turnaround.GetComponent<TurnaroundScreenController>().Set("fluffy", Creature("fluffy", turnaround.transform).GetComponent<FluffyAppearanceController>());
			// Tools looks up the loading screen built above, so it must come after the popups
			// block.
			Tools(r);
			RainbowPopup(r);
			Sound(root.GetComponent<AudioManager>());
			SceneKit.Wire(root);
		}

		/// <summary>The dialog PopupController copies for each message: a dimmed Canvas, the dialog scaling in, its buttons.</summary>
		static Popup PopupTemplate() {
			// The lambda builds the template once, through Engine.Prefab; PopupController then
			// copies it for each message.
			GameObject template = Engine.Prefab("Popup", root => {
				root.AddComponent<Canvas>();
				root.AddComponent<Image>();
				Popup popup = root.AddComponent<Popup>();
				GameObject dialog = SceneKit.Make("dialogChild", root.transform);
				// The dialog starts at zero scale, so it is invisible until it scales in.
				dialog.transform.localScale = Vector3.zero;
				popup.Set("dialogChild", dialog);
				Fill(popup, dialog.transform, "dialogMessageText", "dialogOk", "dialogCancel", "dialogClose", "dialogHeader");
				// These calls read back the dialogOk and dialogCancel Buttons made by the Fill
				// above, to put each button's label and image under it; in the other order, Get
				// would find no button.
				Fill(popup, popup.Get<Button>("dialogOk").transform, "dialogOkText", "imageDialogOk");
				Fill(popup, popup.Get<Button>("dialogCancel").transform, "dialogCancelText", "imageDialogCancel");
				// The close button and the header exist for the fields but start hidden.
				popup.Get<Button>("dialogClose").gameObject.SetActive(false);
				popup.Get<GameObject>("dialogHeader").SetActive(false);
				SceneKit.Wire(root);
			});
			return template.GetComponent<Popup>();
		}

		/// <summary>
		/// The cast throws InvalidCastException when T does not match the stored value's type.
		/// </summary>
		internal static T Get<T>(this Component c, string field) { return (T)SceneKit.Get(c, field); }

		static void MainMenuScene() {
			GameObject menu = Screen("MainMenu", null, typeof(MainMenuController));
			Transform m = menu.transform;
			MainMenuController controller = menu.GetComponent<MainMenuController>();
			Fill(controller, m, "playButton", "galleryButton", "settingsButton");
			// The gatcha and calendar buttons are built by hand because their fields hold custom
			// component types, which Fill would not add.
			GameObject gatcha = SceneKit.Make("gatchaButton", m, typeof(Image), typeof(Button), typeof(GatchaButton));
			GameObject calendar = SceneKit.Make("calendarButton", m, typeof(Image), typeof(Button), typeof(RewardCalendarButton));
			controller.Set("gatchaButton", gatcha.GetComponent<GatchaButton>()).Set("calendarButton", calendar.GetComponent<RewardCalendarButton>());
			SceneKit.Make("gold", m, typeof(GoldMainMenuManager), typeof(Text));
			MainMenuDailyReward daily = SceneKit.Make("dailyReward", m, typeof(Canvas), typeof(MainMenuDailyReward)).GetComponent<MainMenuDailyReward>();
			Fill(daily, daily.transform, "rewardAvailableGO", "rewardUnavailableGO");
			// Both calls read back the objects the Fill above created, to place the button and the
			// timer text inside them.
			Fill(daily, daily.Get<GameObject>("rewardAvailableGO").transform, "useRewardButton");
			Fill(daily, daily.Get<GameObject>("rewardUnavailableGO").transform, "remainingTimeText");

			GameObject world = SceneKit.Make("MainMenuWorld", null, typeof(MainMenuWorld));
			// fluffyParent is made empty beside the creature, not as its parent; both are handed
			// to MainMenuWorld.
			GameObject fluffyParent = SceneKit.Make("fluffyParent", world.transform);
			GameObject fluffy = Creature("Fluffy", world.transform, typeof(FluffyWorldController), typeof(FluffyMainBehavior), typeof(Rigidbody), typeof(SphereCollider));
			FluffyMainBehavior hop = fluffy.GetComponent<FluffyMainBehavior>();
			hop.JumpEvery = new Vector2(1f, 3f);
			hop.JumpForce = 1.2f;
			hop.FluffyCollider = fluffy.GetComponent<SphereCollider>();
			// The same SphereCollider is set as the single collider and also added to the list.
			hop.FluffyColliders.Add(fluffy.GetComponent<SphereCollider>());
			world.GetComponent<MainMenuWorld>().Set("fluffyWorld", fluffy.GetComponent<FluffyWorldController>()).Set("fluffyParent", fluffyParent);
			controller.Set("world", world.GetComponent<MainMenuWorld>());

			GameObject settings = SettingsScreen();
			// The settings screen is its own root, wired together with the menu and the world.
			SceneKit.Wire(menu, world, settings);
		}

		/// <summary>The first-run intro: its animation's last state ends the intro when left.</summary>
		static void IntroScene() {
			GameObject intro = SceneKit.Make("Intro", null, typeof(IntroController), typeof(Animator));
			intro.GetComponent<Animator>().AddState(null, 0f, ScriptableObject.CreateInstance<EndIntroBehavior>(), "IntroEnd", 3f);
		}
	}
}
