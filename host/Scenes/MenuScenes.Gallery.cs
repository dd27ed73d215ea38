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
		/// <summary>The gallery screen and its 3D world, as far as its Init needs them.</summary>
		static void GalleryScene() {
			GameObject gallery = Screen("Gallery", null, typeof(GalleryScreenController));
			Transform g = gallery.transform;
			GalleryScreenController screen = gallery.GetComponent<GalleryScreenController>();
			screen.Set("buyButton", SceneKit.Make("buyButton", g, typeof(Image), typeof(Button), typeof(BuyButton)).GetComponent<BuyButton>());
			GameObject secondary = SceneKit.Make("secondaryBuyButton", g, typeof(Image), typeof(Button), typeof(BuySecondaryButton));
			screen.Set("secondaryBuyButton", secondary.GetComponent<BuySecondaryButton>().Set("button", secondary.GetComponent<Button>()));
			GalleryThemes themes = SceneKit.Make("themesPanel", g, typeof(GalleryThemes)).GetComponent<GalleryThemes>();
			themes.Set("themesAsset", SceneKit.Asset<Themes>("Themes/Themes")).Set("themesParent", SceneKit.Make("themes", themes.transform).transform)
				.Set("themeTemplate", Engine.Prefab("ThemePanel", root => { Fill(root.AddComponent<ThemePanel>(), root.transform, "themeName", "themeCount"); }).GetComponent<ThemePanel>());
			screen.Set("themesPanel", themes);

			GalleryWorldManager world = SceneKit.Make("GalleryWorld", null, typeof(GalleryWorldManager)).GetComponent<GalleryWorldManager>();
			GalleryItems items = SceneKit.Make("items", world.transform, typeof(GalleryItems)).GetComponent<GalleryItems>();
			items.Set("itemsOffset", new Vector3(3f, 0f, 0f)).Set("itemTemplate", Engine.Prefab("GalleryItem", root => {
				root.AddComponent<GalleryItem>();
				root.AddComponent<ScaleOnDistance>();
				root.AddComponent<ItemDisplay>();
				SceneKit.Wire(root);
			}).GetComponent<GalleryItem>());
			GalleryFluffiesPool pool = SceneKit.Make("pool", world.transform, typeof(GalleryFluffiesPool)).GetComponent<GalleryFluffiesPool>();
			pool.Set("bufferSize", 5).Set("template", Engine.Prefab("GalleryFluffy", root => {
				root.AddComponent<FluffyGalleryController>().Set("appearance", Creature("appearance", root.transform).GetComponent<FluffyAppearanceController>()
					.Set("useGameMaterial", false).Set("useGalleryMaterial", true));
				SceneKit.Wire(root);
			}).GetComponent<FluffyGalleryController>());
			world.Set("items", items).Set("pool", pool).Set("galleryscreencontroller", screen)
				.Set("dragManager", SceneKit.Make("dragManager", world.transform, typeof(GalleryDrag)).GetComponent<GalleryDrag>().Set("items", items))
				.Set("controlPanel", SceneKit.Make("controlPanel", g, typeof(Image), typeof(GalleryControlPanel)).GetComponent<GalleryControlPanel>());
			screen.Set("galleryWorld", world);
			SceneKit.Wire(gallery, world.gameObject);
		}
	}
}
