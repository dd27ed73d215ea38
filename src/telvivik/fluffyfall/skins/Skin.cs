/*
 * Holds one skin's settings as serialized fields: identity, theme, rarity and attributes, gatcha
 * and shop terms, and appearance assets. The owned, new and shiny flags are not stored here but
 * asked of the SaveService's save on each read, so they follow the save as it changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using quarefen.core;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.themes;

namespace telvivik.fluffyfall.skins
{
	/// <summary>
	/// One fluffy skin as configured in the FluffiesSkins asset; whether it is owned, new or shiny
	/// is read from the save.
	/// </summary>
	[Serializable]
	public class Skin
	{
		public string name;
		public string guid;
		public ThemeId themeId;
		public Rarity rarity;
		public List<Attribute> attributes = new List<Attribute>();

		[Header("Gatcha and shop")]
		public bool availableInGatcha;
		public bool onlyShinyInGatcha;
		public int goldValue;
		public string androidIAPID;
		public string iosIAPID;

		[Header("Appearance")]
		public Color color;
		public Texture texture;
		public Material GameMaterial;
		public Material DeathMaterial;
		public Material GalleryMaterial;
		public List<GameObject> effects = new List<GameObject>();

		public bool IsOwned { get { return Services.GetService<SaveService>().Save.IsOwned(this); } }

		public bool IsNew { get { return Services.GetService<SaveService>().Save.IsNew(this); } }

		public bool IsShiny { get { return Services.GetService<SaveService>().Save.IsShiny(this); } }

		public bool HasAttribute(Attribute attribute)
		{
			// Checks by enum equality, so an empty list gives false for every attribute.
			return attributes.Contains(attribute);
		}
	}
}
