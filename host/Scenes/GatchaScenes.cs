/*
 * Builds the gatcha scene from code. Register maps the "Gatcha" name to a builder that makes two
 * roots: the machine, which has an animator, the creature's appearance, price, water audio and
 * particles; and the menu canvas. The menu is linked to the machine's GatchaManager and holds four
 * lever buttons and two labelled buttons. Shared effect and rainbow-button helpers are then added,
 * and both roots are passed to Wire.
 */
using quarefen.talvetia.commons;
using telvivik.fluffyfall.game;
using telvivik.fluffyfall.gatcha;
using telvivik.fluffyfall.ui;
using UnityEngine;
using UnityEngine.UI;

namespace host {
	/// <summary>The gatcha machine (GatchaManager and its animator, the water, the glass, the creature) and its menu (lever, glass, gold, back).</summary>
	public static class GatchaScenes {
		public const string Gatcha = "Gatcha";

		public static void Register() {
			Engine.SceneBuilders[Gatcha] = scene => {
				// The animator must exist before AddState below, which sets up the machine's
				// single state.
				GameObject machine = SceneKit.Make("GatchaMachine", null, typeof(Animator));
				GatchaManager gatcha = machine.AddComponent<GatchaManager>();
				Animator animator = machine.GetComponent<Animator>();
				// The controller asset: the glass-full state (GatchaBeforeState) comes once the glass has filled.
				animator.AddState("GlassFull", 0.5f, ScriptableObject.CreateInstance<GatchaBeforeState>(), "GatchaBefore", 1f);
				FluffyAppearanceController fluffy = SceneKit.Add<FluffyAppearanceController>("Fluffy", machine.transform);
				SceneKit.Add<SkinnedMeshRenderer>("Body", fluffy.transform);
				// Two water particle systems are passed as one array, alongside the water audio.
				gatcha.Set("appearanceController", fluffy)
					.Set("priceGameObject", SceneKit.Add<SpriteRenderer>("Price", machine.transform).gameObject)
					.Set("WaterAudio", SceneKit.Add<AudioSource>("WaterAudio", machine.transform))
					.Set("WaterEffect", new[] { SceneKit.Add<ParticleSystem>("Water0", machine.transform), SceneKit.Add<ParticleSystem>("Water1", machine.transform) });

				// The menu is a separate root, not under the machine, and links to it only through
				// the gatchaManager value.
				GameObject menu = SceneKit.Make("GatchaMenu", null, typeof(Canvas), typeof(CanvasGroup), typeof(Animator), typeof(GatchaMenuManager));
				Transform ui = menu.transform;
				menu.GetComponent<GatchaMenuManager>()
					.Set("menuAnimator", menu.GetComponent<Animator>())
					.Set("gatchaManager", gatcha)
					.Set("controlPanel", SceneKit.Add<GalleryControlPanel>("controlPanel", ui))
					.Set("pushButton", Lever("pushButton", ui))
					.Set("rainbowPushButton", Lever("rainbowPushButton", ui))
					.Set("freePushButton", Lever("freePushButton", ui))
					.Set("freeRainbowPushButton", Lever("freeRainbowPushButton", ui))
					.Set("noGoldGatchaButton", Labelled("noGoldGatchaButton", ui))
					.Set("earnGoldGatchaButton", Labelled("earnGoldGatchaButton", ui))
					.Set("backToMenuButton", SceneKit.Add<Button>("backToMenuButton", ui))
					.Set("glassButton", SceneKit.Add<Button>("glassButton", ui))
					.Set("gold", SceneKit.Add<Text>("gold", ui))
					.Set("goldRemovalAnimationSpeed", 0.01f)
					.Set("leverAnimationCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
				// The effects are placed under the machine and the rainbow button under the menu,
				// after both roots exist.
				MenuScenes.GatchaEffects(machine.transform);
				MenuScenes.RainbowButton(ui);
				SceneKit.Wire(machine, menu);
			};
		}

		/// <summary>A lever the player holds down (press / release); its button shows it on screen.</summary>
		static LongPressEventTrigger Lever(string name, Transform parent) {
			// Image and Button are added before the long-press trigger, so the lever is drawn and
			// clickable as a button.
			return SceneKit.Make(name, parent, typeof(Image), typeof(Button), typeof(LongPressEventTrigger)).GetComponent<LongPressEventTrigger>();
		}

		/// <summary>
		/// A plain button with a child Text named "label".
		/// </summary>
		static Button Labelled(string name, Transform parent) {
			Button button = SceneKit.Add<Button>(name, parent);
			SceneKit.Add<Text>("label", button.transform);
			return button;
		}
	}
}
