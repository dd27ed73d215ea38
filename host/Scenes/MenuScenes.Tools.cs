using telvivik.fluffyfall.fix;
using telvivik.fluffyfall.tests;
using telvivik.fluffyfall.ui;
using UnityEngine;
using UnityEngine.UI;

namespace host {
	public static partial class MenuScenes {
		/// <summary>
		/// The developers' tools of the utils scene, kept across scenes: the cheats (debug builds only), the defects
		/// overlay (hidden until shown), and the loading popup's spinner and layout refresh.
		/// </summary>
		static void Tools(Transform r) {
			SceneKit.Make("CheatsManager", r, typeof(CheatsManager));
			Transform loading = r.Find("Popups/loadingScreen");
			loading.gameObject.AddComponent<ForceUpdateUI>();
			SceneKit.Make("spinner", loading, typeof(Image), typeof(RotateImage));
			GameObject defects = SceneKit.Make("DefectsScreen", null, typeof(DefectsScreenController));
			defects.GetComponent<DefectsScreenController>().Set("firstChild", SceneKit.Make("defects", defects.transform, typeof(Canvas)));
		}

		/// <summary>The gatcha machine's looks: colours drawn at random for its materials, a spinning helix and star.</summary>
		internal static void GatchaEffects(Transform machine) {
			Helix_Rotation helix = SceneKit.Add<Helix_Rotation>("HelixPivot", machine);
			SceneKit.Make("Helix", helix.transform);
			helix.PivotSpeed = 20f;
			helix.HelixSpeed = 90f;
			SceneKit.Add<Gatcha_Rotation>("Star", machine).Speed = new Vector3(0f, 0f, 30f);
			Gatcha_Color colors = SceneKit.Add<Gatcha_Color>("Colors", machine);
			colors.Colors = new[] { new ColorElements { Color1 = Color.magenta, Color2 = Color.cyan }, new ColorElements { Color1 = Color.yellow, Color2 = Color.red } };
			colors.Materials = new[] { new Material(Shader.Find("Gatcha/Machine")) };
			colors.ParticlesMaterials = new[] { new Material(Shader.Find("Particles/Additive")) };
			colors.StaticColor1 = Color.white;
			colors.StaticColor2 = Color.blue;
		}

		/// <summary>The player's shadow in a run: a projector that follows the creature and stays level.</summary>
		internal static void Shadow(Transform parent, GameObject player) {
			Shadow_Manager shadow = SceneKit.Add<Shadow_Manager>("Shadow", parent);
			SceneKit.Make("Projector", shadow.transform);
			shadow.Player = player;
		}
	}
}
