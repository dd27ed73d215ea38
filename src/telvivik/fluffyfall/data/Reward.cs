/*
 * Pairs one reward definition with its saved progress to work out when the reward can next be
 * claimed. The wait is the delay in minutes at the saved iteration in the data's delays list,
 * added to the last claim time. Use moves the iteration on and stamps the current UTC time.
 */
using UnityEngine;

namespace telvivik.fluffyfall.data
{
    public class Reward
    {
        private Rewards.RewardData data;
        private RewardSave save;
        private System.DateTime lastDate;

        public Reward(Rewards.RewardData data, RewardSave save)
        {
            this.data = data;
            this.save = save;
            // The save keeps the date as ToBinary output, and FromBinary restores both the ticks
            // and the DateTimeKind.
            lastDate = System.DateTime.FromBinary(this.save.lastDateBinary);

        }

        public Rewards.RewardData Data
        {
            get { return data; }
        }

        public RewardSave Save
        {
            get { return save; }
        }
        
        public System.TimeSpan RemainingTime
        {
            get { return AvailabilityTime - System.DateTime.UtcNow; }
        }

        public System.DateTime AvailabilityTime
        {
            get
            {
                // Clamping writes back into the save, so once all delays are used the last one
                // repeats.
                if (save.iteration >= data.delays.Count)
                    save.iteration = data.delays.Count - 1;

                if(DataManager.Instance.Save.HasSkinAttribute(Attribute.timeBetweenDailyRewardDown))
                {
                    // With the attribute the delay is capped. For example, a delay of 1440 with a
                    // maximum of 720 gives 720 minutes.
                    int maxTime = System.Math.Min(data.delays[save.iteration],DataManager.Instance.Skins.maxTimeBetweenDailyRewards);
                    return lastDate +System.TimeSpan.FromMinutes(maxTime);
                }

                else
                    return lastDate + new System.TimeSpan(0, data.delays[save.iteration], 0);
            }
        }
        public bool IsAvailable
        {
        get
        {
            Kilogger.Debug("REWARD IS AVAILABLE : "+ (System.DateTime.UtcNow > AvailabilityTime));
            // The comparison is strict, so at the exact availability instant the reward is not yet
            // available.
            return System.DateTime.UtcNow > AvailabilityTime;
        }
        }

        public void Use()
        {
            if (IsAvailable)
            {
                // For example, with delays [60,120] and iteration 1, the iteration stays 1 after
                // claiming, so every later wait is 120 minutes.
                save.iteration++;
                if (save.iteration >= data.delays.Count)
                    save.iteration = data.delays.Count - 1;

                save.lastDateBinary = System.DateTime.UtcNow.ToBinary();
                lastDate = System.DateTime.UtcNow;
            }
        }
    }
}
