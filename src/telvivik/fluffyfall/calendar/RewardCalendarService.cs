/*
 * Runs the daily reward calendar. RewardIndexToShow turns the saved last index and last claim time
 * into whether a reward is claimable and which slot to show. GenerateReward turns that slot into a
 * concrete reward, ShowCalendar displays it in an additively loaded scene, and OnRewardClaimed
 * writes it into the save. Skin rewards are drawn from RandomSkinService and fall back to 100 gold
 * when no eligible skin remains.
 */
using quarefen.core;
using quarefen.core.remote;
using telvivik.fluffyfall.remote;
using telvivik.fluffyfall.services;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace telvivik.fluffyfall.calendar
{
    /// <summary>
    /// Passed to the calendar scene and back to OnRewardClaimed; rewardedSkin is set only for a
    /// Fluffy or Shiny reward that found a skin.
    /// </summary>
    public class RewardCalendarValue : Model
    {
        public int rewardIndex;
        public RewardCalendarData.RewardValue rewardValue;
        public Skin rewardedSkin;
    }

    public class RewardCalendarService : Service<RewardCalendarData>
    {
        public bool HasARewardToClaim
        {
            get
            {
                // True only when the last claim falls on an earlier calendar day; the computed
                // index is discarded.
                int ig;
                return RewardIndexToShow(out ig);
            }
        }

        private int RandomTurns;
        private RandomSkinService randomSkinService;

        protected override void DoInit()
        {
            randomSkinService = Services.GetService<RandomSkinService>();
        }

        public void ShowCalendar(Action callback)
        {
            Kilogger.Info("CALENDAR REWARD SERVICE :: CLAIM REWARD");
            // The reward is generated only once the scene has loaded, and the claimable check is
            // not consulted, so with nothing to claim the last claimed slot is shown; the caller's
            // callback runs on close, while claiming goes through OnRewardClaimed.
            SceneLoader.Load<RewardCalendarManager>(settings.calendarScene, (RewardCalendarManager rcm) =>
            {
                RewardCalendarValue value = GenerateReward();
                rcm.Prepare(value);
                rcm.OnClaimed += OnRewardClaimed;
                rcm.OnClosed += callback;
                rcm.Show();
            }, LoadSceneMode.Additive);
        }

        public void OnRewardClaimed(RewardCalendarValue rewardValue)
        {
            Kilogger.Info("CALENDAR REWARD SERVICE :: REWARD CLAIMED : " + rewardValue.rewardValue);
            SaveService saveService = Services.GetService<SaveService>();
            // Progress and the claim time are saved for every claim, including Error, before the
            // reward itself is applied.
            saveService.Save.IncrementRewardIndex(settings.rewards.Count);
            saveService.Save.UpdateLastClaimDate(DateTime.Now);
            switch (rewardValue.rewardValue)
            {
                case RewardCalendarData.RewardValue.Error:
                    Kilogger.Error("There was an error with the reward");
                    break;
                case RewardCalendarData.RewardValue.Fluffy:
                case RewardCalendarData.RewardValue.Shiny:
                    saveService.Save.AddSkin(rewardValue.rewardedSkin, rewardValue.rewardValue == RewardCalendarData.RewardValue.Shiny, isFromIAP: false);
                    break;
                default:
                    // Any other value is a gold amount: g60 adds 60 gold.
                    int goldValue = (int)rewardValue.rewardValue;
                    saveService.Save.AddGold(goldValue);
                    break;
            }
            saveService.SaveGame((bool success) => {
                Kilogger.Debug("Game Save after calendar collected");
            }, reportAchivements: true);
        }

        private RewardCalendarValue GenerateReward()
        {
            int rewardIndex = 0;
            RewardIndexToShow(out rewardIndex);
            RewardCalendarData.RewardValue reward = GetRewardForIndex(rewardIndex);
            Skin rewardedSkin = null;
            bool isShiny = false;
            // noShiny keeps a Fluffy reward non-shiny, while Shiny forces shininess; in both cases
            // a null pick means nothing eligible is left, and the reward becomes 100 gold.
            if (reward == RewardCalendarData.RewardValue.Fluffy)
            {
                rewardedSkin = randomSkinService.PickRandomSkin(out isShiny, noDuplicates: true, noShiny: true);
                if (rewardedSkin == null)
                {
                    reward = RewardCalendarData.RewardValue.g100;
                }
            }
            else if (reward == RewardCalendarData.RewardValue.Shiny)
            {
                rewardedSkin = randomSkinService.PickRandomSkin(out isShiny, noDuplicates: true, forceShiny: true);
                if (rewardedSkin == null)
                {
                    reward = RewardCalendarData.RewardValue.g100;
                }
            }


            return new RewardCalendarValue { rewardIndex = rewardIndex, rewardedSkin = rewardedSkin, rewardValue = reward };
        }

        /// <summary>
        /// Indices outside the rewards list map to Error, which OnRewardClaimed only logs.
        /// </summary>
        private RewardCalendarData.RewardValue GetRewardForIndex(int index)
        {
            if (index >= settings.rewards.Count || index < 0)
            {
                return RewardCalendarData.RewardValue.Error;
            }
            return settings.rewards[index];
        }

        private bool RewardIndexToShow(out int index)
        {
            SaveService saveService = Services.GetService<SaveService>();
            int lastRewardIndex = saveService.Save.LastRewardIndex;
            var lastClaimDate = saveService.Save.LastClaimDate;

            // In debug builds only, this pretends the last claim was yesterday on day mockDay - 1.
            // With mockDay 3 and 7 rewards, the stored index becomes 2 and the shown index 3;
            // mockDay 0 gives -1, which leads to index 0.
            if (settings.isMocked && Debug.isDebugBuild)
            {
                lastRewardIndex = (settings.mockDay - 1) % settings.rewards.Count;
                lastClaimDate = DateTime.Now.AddDays(-1);
            }


            // Nothing is claimable on the same calendar day, or when the clock is behind the last
            // claim; the index stays on the last claimed slot.
            if (IsSameDay(lastClaimDate, DateTime.Now) ||
                DateTime.Now < lastClaimDate)
            {
                index = lastRewardIndex;
                return false;
            }

            // Otherwise the next slot is used, wrapping: last index 6 of 7 rewards gives 0. An
            // empty rewards list throws DivideByZeroException here.
            index = (lastRewardIndex + 1) % settings.rewards.Count;

            return true;
        }

        private bool IsSameDay(DateTime t1, DateTime t2)
        {
            return t1.Date == t2.Date;
        }

        private bool IsOnDayLater(DateTime reference, DateTime dayPlusOne)
        {
            return reference.Date.AddDays(1) == dayPlusOne.Date;
        }
    }
}
