/*
 * Keeps one RewardsManager per scene. It turns a reward name into a Reward by finding the matching
 * entry in the configured Rewards asset and pairing it with saved state from DataManager.
 */
using UnityEngine;

namespace telvivik.fluffyfall.data
{
    public class RewardsManager : MonoBehaviour
    {
        private static RewardsManager instance;
        [SerializeField]
        private Rewards rewardsData;

        public static RewardsManager Instance
        {
            get
            {
                if (!instance)
                {
                    // Searches the scene when accessed before Awake has run or after the instance
                    // was destroyed. It can still return null, after the warning.
                    instance = FindObjectOfType(typeof(RewardsManager)) as RewardsManager;

                    if (!instance)
                        Kilogger.Warn("There is no RewardsManager but one script is trying to access it");
                }

                return instance;
            }
        }

        private void Awake()
        {
            if (instance != null)
            {
                // A second copy destroys its whole GameObject, so the first instance is kept.
                if (instance != this)
                    Destroy(gameObject);
            }
            else
                instance = this;
        }

        public Reward GetReward(string rewardName)
        {
            var data = rewardsData.rewards.Find((r) => { return r.name == rewardName; });
            var save = DataManager.Instance.Save.GetRewardSave(data);
            return new Reward(data, save);
        }

    }
}
