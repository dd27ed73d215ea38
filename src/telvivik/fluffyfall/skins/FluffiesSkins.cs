/*
 * Finds skins in one list: by guid it gives the first match or null, by theme a list of all
 * matches in list order, or one skin drawn at random.
 */
using System.Collections.Generic;
using UnityEngine;
using telvivik.fluffyfall.themes;

namespace telvivik.fluffyfall.skins
{
	/// <summary>
	/// Every skin of the game, with the tuning values their attributes use.
	/// </summary>
	[CreateAssetMenu(menuName = "Data/Fluffies skins")]
	public class FluffiesSkins : ScriptableObject
	{
		public List<Skin> skins = new List<Skin>();

		[Header("Rarity")]
		public Color rareColor;
		public Color specialColor;

		[Header("Shiny")]
		public float shinyProbability;
		public float moreShinyAttributeBonus;
		public float shinyProbaMultiplier;
		public float shinyUpProbaMultiplier;
		public float rareProbaMultiplier;

		[Header("Attributes")]
		public float bouncingMultiplier;
		public float goldProbaMultiplier;
		public int goldValueMultiplier;
		public float earlyGameLimit;
		public float earlySpeedUpMultiplier;
		public float earlySpeedDownMultiplier;
		/// <summary>
		/// Minutes.
		/// </summary>
		public int maxTimeBetweenDailyRewards;
		public int maxTimeBetweenMissions;

		public Skin this[string guid]
		{
			get { return GetSkin(guid); }
		}

		public List<Skin> this[ThemeId themeId]
		{
			// FindAll builds a new list on each call, so a theme with no skins gives an empty list
			// rather than null.
			get { return skins.FindAll(s => s.themeId == themeId); }
		}

		/// <summary>
		/// Null when no skin has this guid.
		/// </summary>
		public Skin GetSkin(string guid)
		{
			// Find stops at the first match, so a later skin with the same guid is never returned.
			return skins.Find(s => s.guid == guid);
		}

		public Skin GetRandomSkin()
		{
			// The int overload of Random.Range excludes its max, so indices run 0 to Count-1; an
			// empty list gives index 0, which throws.
			return skins[Random.Range(0, skins.Count)];
		}
	}
}
