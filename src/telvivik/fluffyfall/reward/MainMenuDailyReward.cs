/*
 * Drives the main menu's daily reward. MainMenuDailyReward gets the reward named DAILY from
 * RewardsManager and shows the available or unavailable state on each enable. On use it records
 * the claim in the save and opens the lucky spin, then adds the spun gold and saves the game.
 * Reward pairs a reward's config with its save record. It works out the next availability time
 * from the last claim time and a delay list indexed by the save's iteration count. RewardsManager
 * is a scene singleton that finds a reward's config by name and pairs it with its save record.
 */
using System;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.ui;
using quarefen.core;
using UnityEngine;
using UnityEngine.UI;
using Rewards = telvivik.fluffyfall.data.Rewards;

namespace telvivik.fluffyfall.reward
{
    public class MainMenuDailyReward : MonoBehaviour
    {
        public static string DAILY_REWARD = "DAILY";
        private Reward reward;

        [SerializeField] private GameObject rewardAvailableGO;
        [SerializeField] private GameObject rewardUnavailableGO;
        [SerializeField] private Text remainingTimeText;
        [SerializeField] private Button useRewardButton;

        public void Awake()
        {
            GetComponent<Canvas>().worldCamera = UIManager.Instance.UICamera.MainCamera;            
            // This is fetched once, so each OnEnable checks the same Reward instance that
            // UseReward has updated in memory.
            reward = RewardsManager.Instance.GetReward(DAILY_REWARD);
            useRewardButton.onClick.AddListener(() => { UseReward(); });
        }

        private void OnEnable()
        {
            // Availability is checked only when the menu becomes enabled; nothing here refreshes
            // it while the menu stays open.
            if (reward.IsAvailable)
            {
                SetRewardAvailable();
            }
            else
            {
                SetRewardUnavailable();
            }
        }

        private void UseReward()
        {
            // The button is disabled first so that a second press cannot claim again; only
            // SetRewardAvailable, on a later enable, turns it back on.
            useRewardButton.interactable = false;

            // Use changes the iteration and the last-claim time only if the reward is still
            // available; the save record is then handed to the save data either way.
            reward.Use();

            SaveService service = Services.GetService<SaveService>();
            service.Save.SetRewardSave(reward.Save);

            UIManager.Instance.LuckySpin.Show(OnLuckySpinComplete, OnSpinRewardSet);
        }

        private void OnSpinRewardSet(luckyspin.SpinReward spinRward)
        {
            // A gatcha result grants no gold here, so the method returns before saving.
            if (spinRward == luckyspin.SpinReward.gatcha)
            {
                return;
            }

            var saveService = Services.GetService<SaveService>();
            // Every other result is cast to its enum's integer value, and that number is added as
            // gold.
            saveService.Save.AddGold((int) spinRward);
            
            saveService.SaveGame(success =>
            {
                Kilogger.Debug("GAME SAVED AFTER REWARDED GOLD");
            }, true);
        }

        //Called when the lucky spin is closed
        private void OnLuckySpinComplete(luckyspin.SpinReward spinRward)
        {
          
        }
        
        private void SetRewardAvailable()
        {
            useRewardButton.interactable = true;

            rewardAvailableGO.SetActive(true);
            rewardUnavailableGO.SetActive(false);
        }

        private void SetRewardUnavailable()
        {
            rewardAvailableGO.SetActive(false);
            rewardUnavailableGO.SetActive(true);

            StopAllCoroutines();
        }

        public void OnDisable()
        {
            StopAllCoroutines();
        }
    }

    /// <summary>
    /// Holds a reward's config and its save record. lastDate is decoded once from the saved binary
    /// DateTime and converted to UTC; Use keeps it in step with the save.
    /// </summary>
    public class Reward
    {
        private Rewards.RewardData data;
        private telvivik.fluffyfall.services.save.v1_0_13.RewardSave save;

        private System.DateTime lastDate;

        public Reward(data.Rewards.RewardData data, telvivik.fluffyfall.services.save.v1_0_13.RewardSave save)
        {
            this.data = data;
            this.save = save;

            this.lastDate = System.DateTime.FromBinary(this.save.lastDateBinary).ToUniversalTime();
        }

        public data.Rewards.RewardData Data
        {
            get { return this.data; }
        }

        public telvivik.fluffyfall.services.save.v1_0_13.RewardSave Save
        {
            get { return this.save; }
        }

        public System.TimeSpan RemainingTime
        {
            get
            {
                // This value is negative once the reward is available.
                return AvailabilityTime - DateTime.UtcNow;
            }
        }

        public System.DateTime AvailabilityTime
        {
            get
            {
                // A saved iteration past the end of the delay list is clamped to the last entry,
                // so the final delay repeats; the clamped value is written back into the save
                // record.
                if (save.iteration >= data.delays.Count)
                {
                    save.iteration = data.delays.Count - 1;
                }
                var saveService = Services.GetService<SaveService>();

                // With this skin attribute the delay is capped at the skins' maximum. For example,
                // a 1440-minute delay with a maximum of 720 waits 720 minutes.
                if (saveService.Save.HasSkinAttribute(skins.Attribute.timeBetweenDailyRewardDown))
                {
                    int realDelay = Math.Min(data.delays[save.iteration], DataManager.Instance.Skins.maxTimeBetweenDailyRewards);
                    return lastDate + TimeSpan.FromMinutes(realDelay);
                }
                
                // new TimeSpan(0, m, 0) is m minutes, the same unit as FromMinutes above.
                return lastDate + new System.TimeSpan(0, data.delays[save.iteration], 0);
            }
        }

        public bool IsAvailable
        {
            get
            {
                Kilogger.Debug("REWARD IS AVAILABLE : " + (DateTime.UtcNow > AvailabilityTime));
                // The comparison is strict, so the reward is still unavailable at the exact
                // availability instant.
                return DateTime.UtcNow > AvailabilityTime;
            }
        }

        public void Use()
        {
            // If the reward is unavailable, both the save and lastDate stay unchanged.
            if (IsAvailable == true)
            {
                // Moves to the next delay and stays on the last one once the list runs out. With
                // delays [60, 120], the iteration goes 0, 1, 1 and so on.
                save.iteration += 1;

                if(save.iteration >= data.delays.Count )
                {
                    save.iteration = data.delays.Count - 1;
                }

                save.lastDateBinary = System.DateTime.UtcNow.ToBinary();

                // lastDate is updated in memory as well as in the save, so AvailabilityTime
                // reflects the claim without building a new Reward.
                lastDate = DateTime.UtcNow;
            }
        }
    }

    public class RewardsManager : MonoBehaviour
    {
        private static RewardsManager instance = null;

        /// <summary>
        /// When nothing is cached, it searches the scene for an instance; if none exists, it logs a
        /// warning and returns null.
        /// </summary>
        public static RewardsManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(RewardsManager)) as RewardsManager;

                    if (!instance)
                    {
                        Kilogger.Warn("There is no RewardsManager but one script is trying to access it");
                    }
                }

                return instance;
            }
        }

        [SerializeField]
        private Rewards rewardsData;

        void Awake()
        {
            // A second manager destroys its whole GameObject and the first instance is kept.
            if (instance != null)
            {
                if (instance != this)
                {
                    Destroy(this.gameObject);
                }
            }
            else
            {
                instance = this;
            }
        }

        public Reward GetReward(string rewardName)
        {
            // Find returns the first entry with a matching name, or null when no entry matches.
            Rewards.RewardData rewardData = rewardsData.rewards.Find(r => r.name == rewardName);

            SaveService service = Services.GetService<SaveService>();
            telvivik.fluffyfall.services.save.v1_0_13.RewardSave save = service.Save.GetRewardSave(rewardData);

            // Each call builds a new Reward, so separate callers hold their own lastDate.
            Reward reward = new Reward(rewardData, save);

            return reward;
        }
    }
}
