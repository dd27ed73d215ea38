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
		/// <summary>The gallery screen (buy buttons, theme strip, control panel) and its 3D world (the drag carrying the items, the creatures' pool).</summary>
		static void GalleryScene() {
			GameObject gallery = Screen("Gallery", null, typeof(GalleryScreenController));
			Transform g = gallery.transform;
			GalleryScreenController screen = gallery.GetComponent<GalleryScreenController>();
			screen.Set("buyButton", SceneKit.Make("buyButton", g, typeof(Image), typeof(Button), typeof(BuyButton)).GetComponent<BuyButton>());
			GameObject secondary = SceneKit.Make("secondaryBuyButton", g, typeof(Image), typeof(Button), typeof(BuySecondaryButton));
			screen.Set("secondaryBuyButton", secondary.GetComponent<BuySecondaryButton>().Set("button", secondary.GetComponent<Button>()));
			// The theme strip: a page a screen wide for each enabled theme in the scroll view's content.
			Themes themesAsset = SceneKit.Asset<Themes>("Themes/Themes");
			GalleryThemes themes = SceneKit.Make("themesPanel", g, typeof(GalleryThemes)).GetComponent<GalleryThemes>();
			ScrollRect scroll = SceneKit.Make("scrollRect", themes.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
			RectTransform content = (RectTransform)SceneKit.Make("themes", scroll.transform, typeof(RectTransform)).transform;
			((RectTransform)scroll.transform).sizeDelta = new Vector2(UnityEngine.Screen.width, 200f);
			content.sizeDelta = new Vector2(UnityEngine.Screen.width * themesAsset.themes.FindAll(t => t.isEnabled).Count, 200f);
			scroll.content = content;
			themes.Set("themesAsset", themesAsset).Set("themesParent", content).Set("scrollRect", scroll).Set("floorVelocity", 300f)
				.Set("themeTemplate", Engine.Prefab("ThemePanel", root => { Fill(root.AddComponent<ThemePanel>(), root.transform, "themeName", "themeCount"); }).GetComponent<ThemePanel>());
			screen.Set("themesPanel", themes);

			GalleryWorldManager world = SceneKit.Make("GalleryWorld", null, typeof(GalleryWorldManager)).GetComponent<GalleryWorldManager>();
			// The drag moves the items under it: item i sits at i × itemsOffset (x below 0), so the drag at x = 2i centres it.
			GalleryDrag drag = SceneKit.Make("dragManager", world.transform, typeof(GalleryDrag)).GetComponent<GalleryDrag>();
			GalleryItems items = SceneKit.Make("items", drag.transform, typeof(GalleryItems)).GetComponent<GalleryItems>();
			drag.enabled = false; // ShowFocused turns it on, which wires the control panel to it
			drag.Set("items", items).Set("smoothTime", 0.2f).Set("dragFriction", 5f).Set("dragFloorVelocity", 0.01f).Set("minDistanceToDrag", 0.25f);
			items.Set("itemsOffset", new Vector3(-2f, 0f, 0f)).Set("itemTemplate", Engine.Prefab("GalleryItem", root => {
				root.AddComponent<GalleryItem>();
				root.AddComponent<ScaleOnDistance>();
				root.AddComponent<ItemDisplay>();
				SceneKit.Wire(root);
			}).GetComponent<GalleryItem>());
			GalleryFluffiesPool pool = SceneKit.Make("pool", world.transform, typeof(GalleryFluffiesPool)).GetComponent<GalleryFluffiesPool>();
			pool.Set("bufferSize", 5).Set("template", Engine.Prefab("GalleryFluffy", root => {
				// The finger turns the creature in preview: it sits under the orbit.
				FluffyTouchOrbit orbit = SceneKit.Add<FluffyTouchOrbit>("touchOrbit", root.transform);
				orbit.rotationSensitivity = 10f;
				root.AddComponent<FluffyGalleryController>().Set("touchOrbit", orbit).Set("appearance", Creature("appearance", orbit.transform)
					.GetComponent<FluffyAppearanceController>().Set("useGameMaterial", false).Set("useGalleryMaterial", true));
				SceneKit.Wire(root);
			}).GetComponent<FluffyGalleryController>());
			world.Set("items", items).Set("pool", pool).Set("galleryscreencontroller", screen).Set("dragManager", drag)
				.Set("controlPanel", SceneKit.Make("controlPanel", g, typeof(Image), typeof(GalleryControlPanel)).GetComponent<GalleryControlPanel>().Set("dragSensivity", 10f));
			screen.Set("galleryWorld", world);
			SceneKit.Wire(gallery, world.gameObject);
		}
	}
}
