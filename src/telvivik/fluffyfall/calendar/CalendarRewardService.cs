/*
 * Runs a daily reward calendar as a scene singleton. RewardIndexToShow compares the saved last
 * claim date with the current time and reports which calendar slot is due. RewardCollected
 * advances the saved index and stamps the claim date. It then grants that slot's reward: a random
 * unowned skin for Fluffy or Shiny, otherwise gold equal to the enum's numeric value. It saves the
 * game unless the object is named "Test".
 */
using System;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.remote;
using telvivik.fluffyfall.rainbowday;
using UnityEngine;

namespace telvivik.fluffyfall.calendar
{
	public class CalendarRewardService : MonoBehaviour
	{
		private static CalendarRewardService instance;
		/// <summary>
		/// Lazily looks the service up in the scene on first access and logs a warning, returning
		/// null, when none exists.
		/// </summary>
		public static CalendarRewardService Instance {
			get {
				if (!instance) {
					instance = FindObjectOfType<CalendarRewardService> ();
					if (!instance)
						Kilogger.Warn("There is no CalendarRewardService but one script is trying to access it");
				}

				return instance;
			}
		}

		[SerializeField] private RewardCalendarData data;

		private int RandomTurns;

		private void Awake()
		{
			// Keeps the first instance and destroys the game object of any later duplicate.
			if (instance != null)
			{
				if (instance != this)
					Destroy(gameObject);
			}
			else
				instance = this;
		}
			
		public bool RewardIndexToShow(out int index)
		{
			int lastRewardIndex = DataManager.Instance.Save.LastRewardIndex;
			DateTime lastClaimDate = DataManager.Instance.Save.LastClaimDate;

			// A claim is not due on the same calendar day or when the clock reads earlier than the
			// last claim, so the already claimed slot is shown and false returned.
			if (IsSameDay (lastClaimDate, DateTime.Now) || DateTime.Now < lastClaimDate)
			{
				index = lastRewardIndex;
				return false;
			}
			// Wraps around the calendar; with 7 rewards and last index 6 the next slot is 0.
			index = (lastRewardIndex + 1) % data.rewards.Count;
			return true;
			
		}

		public RewardCalendarData.RewardValue GetRewardForIndex(int index)
		{
			if (index >= data.rewards.Count || index < 0)
				return RewardCalendarData.RewardValue.Error;

			return data.rewards[index];
		}

		public RewardCalendarData.RewardValue RewardCollected(out Skin skin)
		{
			DataManager.Instance.Save.IncrementRewardIndex(data.rewards.Count);
			DataManager.Instance.Save.UpdateLastClaimDate(DateTime.Now);
			// Reads the reward at the index just advanced by IncrementRewardIndex, so the reward
			// granted is the next slot, not the previous one.
			RewardCalendarData.RewardValue reward = data.rewards[DataManager.Instance.Save.LastRewardIndex];
			if (reward == RewardCalendarData.RewardValue.Error)
			{
				Kilogger.Debug("There was an error with the reward");
				skin = null;
			}
			else if (reward == RewardCalendarData.RewardValue.Fluffy || reward == RewardCalendarData.RewardValue.Shiny)
			{
				// In case of Fluffy or Shiny, return the skin
				Skin unlockedSkin = null;
				bool isShiny = false;
				if (reward == RewardCalendarData.RewardValue.Fluffy)
				{
					SelectedRandomSkin(out unlockedSkin, out isShiny, false);
				}
				else
				{
					SelectedRandomSkin(out unlockedSkin, out isShiny, true);
				}
				DataManager.Instance.AddOwnedSkin(unlockedSkin, isShiny, false);
				
				skin = unlockedSkin;

			}
			else
			{
				skin = null;
				// Any value that is not Error, Fluffy or Shiny is treated as a gold amount through
				// its enum number.
				int gold = (int) reward; 
				if(gameObject.name != "Test")
					DataManager.Instance.Save.AddGold(gold);
			}
			if (gameObject.name != "Test")
			{
				DataManager.Instance.SaveGame(delegate(bool success)
				{
					Kilogger.Debug("Game Save after calendar collected");
				});
			}

			return reward;
		}
		
		private bool IsSameDay(DateTime t1, DateTime t2)
		{
			return t1.Date == t2.Date;
		}
		
		private bool IsOnDayLater(DateTime reference, DateTime dayPlusOne)
		{
			return reference.Date.AddDays(1) == dayPlusOne.Date;
		}
		
		/// <summary>
		/// Weighted roulette over unowned skins: each skin contributes a normal slot followed by a
		/// shiny slot. For example, a common skin with shinyProbaMultiplier 0.1, no attribute and
		/// no rainbow day weighs 1 normal plus 0.1 shiny.
		/// </summary>
		private void SelectedRandomSkin(out Skin selectedSkin, out bool isShiny, bool forceShiny)
		{
			selectedSkin = null;
			isShiny = false;
			float sum = 0f;
			foreach (var skin in DataManager.Instance.Skins.skins)
			{
				if (skin.IsOwned)
					continue;

				float skinProbability = GetSkinProbabiliy(skin);
				sum += skinProbability;
				
				if (RainbowDayManager.Instance.IsRainbowDay)
				{
				
					if(DataManager.Instance.Save.HasSkinAttribute(telvivik.fluffyfall.data.Attribute.ShinyLootProbaUp))
						sum += skinProbability * DataManager.Instance.Skins.shinyProbaMultiplier * DataManager.Instance.Skins.shinyUpProbaMultiplier * RemoteSettingsManager.Instance.RateUpValue;
					else
						sum += skinProbability * DataManager.Instance.Skins.shinyProbaMultiplier * RemoteSettingsManager.Instance.RateUpValue;

				}
				else
				{
					if(DataManager.Instance.Save.HasSkinAttribute(telvivik.fluffyfall.data.Attribute.ShinyLootProbaUp))
						sum += skinProbability * DataManager.Instance.Skins.shinyProbaMultiplier * DataManager.Instance.Skins.shinyUpProbaMultiplier;
					else
						sum += skinProbability * DataManager.Instance.Skins.shinyProbaMultiplier;
				}
			}

			// Subtracting float.Epsilon keeps rand strictly below the total, so a running sum can
			// exceed it.
			var rand = UnityEngine.Random.Range(0.0f, sum - float.Epsilon);
	       
			sum = 0f;
			foreach (var skin in DataManager.Instance.Skins.skins)
			{
				if (skin.IsOwned)
					continue;

				// Only the base weight is added before this check; a hit here is the normal slot,
				// which becomes shiny only when forceShiny is set.
				sum += GetSkinProbabiliy(skin);
				if(sum > rand)
				{
					selectedSkin = skin;
					if (forceShiny)
					{
						isShiny = true;
					}
					break;
				}
					
				if (RainbowDayManager.Instance.IsRainbowDay)
				{
				
					if(DataManager.Instance.Save.HasSkinAttribute(telvivik.fluffyfall.data.Attribute.ShinyLootProbaUp))
						sum += GetSkinProbabiliy(skin) * DataManager.Instance.Skins.shinyProbaMultiplier * DataManager.Instance.Skins.shinyUpProbaMultiplier * RemoteSettingsManager.Instance.RateUpValue;
					else
						sum += GetSkinProbabiliy(skin) * DataManager.Instance.Skins.shinyProbaMultiplier * RemoteSettingsManager.Instance.RateUpValue;

				}
				else
				{
					if(DataManager.Instance.Save.HasSkinAttribute(telvivik.fluffyfall.data.Attribute.ShinyLootProbaUp))
						sum += GetSkinProbabiliy(skin) * DataManager.Instance.Skins.shinyProbaMultiplier * DataManager.Instance.Skins.shinyUpProbaMultiplier;
					else
						sum += GetSkinProbabiliy(skin) * DataManager.Instance.Skins.shinyProbaMultiplier;
				}
				// A hit after the shiny weight is added always yields a shiny skin.
				if(sum > rand)
				{
					selectedSkin = skin;
					isShiny = true;
					break;
				}
			}

			bool isDoubleChanceTrigger = true;

			if (selectedSkin != null)
				Kilogger.Debug(selectedSkin.name);
			if (selectedSkin == null || (isDoubleChanceTrigger && selectedSkin.IsOwned))
			{
				// Retries recursively when nothing was picked, bounded by RandomTurns staying
				// below the number of skins.
				if (RandomTurns < DataManager.Instance.Skins.skins.Count)
				{
					RandomTurns++;
					// Try again :)
					SelectedRandomSkin(out selectedSkin, out isShiny, forceShiny);
				}
			
			}
		}
		
		private float GetSkinProbabiliy(Skin skin)
		{
			
			// Rarities other than Common and Rare get weight 0, so they add nothing to either
			// slot.
			switch (skin.rarity)
			{
				case Rarity.Common:
					return 1f;
				case Rarity.Rare:
					return DataManager.Instance.Skins.rareProbaMultiplier; 
				default:
					return 0f;
			}
		}
	}
}
