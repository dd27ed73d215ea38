/*
 * Holds gameplay tuning values driven by Unity Remote Settings. Awake sets local defaults and
 * subscribes to RemoteSettings.Updated. Each update re-reads every key into the public properties,
 * falling back to defaults when a key is absent. Until the first update arrives, readers going
 * through Instance see the Awake defaults. The remote key names are serialized strings, so a scene
 * can point a setting at another key. OnDestroy removes the subscription.
 */
using UnityEngine;
using telvivik.fluffyfall.luckyspin;

namespace telvivik.fluffyfall.remote
{
    public class RemoteSettingsManager : MonoBehaviour
    {

        #region PUBLIC FIELDS

        public float RateUpValue { get; private set; }
        public int RateUpDay { get; private set; }

        public bool RateMeActivated { get; private set; }

        /// <summary>
        /// Both are kept as raw strings and are not parsed here. The crontab defaults to empty and
        /// the specific-days value to "{}".
        /// </summary>
        public string RainbowCrontab { get; private set; }
        public string SpecificRainbowDays { get; private set; }

        public SpinReward card1Reward { get; private set; }
        public SpinReward card2Reward { get; private set; }
        public SpinReward card3Reward { get; private set; }
        public SpinReward card4Reward { get; private set; }

        public bool canDoubleCalendarReward { get; private set; }
        public bool canDoubleMissionReward { get; private set; }

        public int gamesBetweenTwoRateMe { get; private set; }

        #endregion

        #region INSPECTOR FIELDS

        /// <summary>
        /// A value set in the Inspector replaces the initializer, so the key actually queried may
        /// differ from the text written here.
        /// </summary>
        [SerializeField]
        [Header("Gatcha Rate up settings")]
        private string RATEUP_DAY = "GATCHA_RATEUP_DATE";
        [SerializeField]
        private string RATEUP_VALUE = "GATCHA_RATEUP_VALUE";

        [SerializeField]
        private string RATE_ME_ACTIVE = "RATE_ME_ACTIVE";

        [SerializeField]
        private string RAINBOW_DAY_CRONTAB = "RAINBOW_DAY_CRONTAB";
        [SerializeField]
        private string SPECIFIC_RAINBOW_DAYS = "SPECIFIC_RAINBOW_DAYS";

        [SerializeField]
        private string LUCKYCARD1_VALUE = "LUCKYCARD1_VALUE";
        [SerializeField]
        private string LUCKYCARD2_VALUE = "LUCKYCARD2_VALUE";
        [SerializeField]
        private string LUCKYCARD3_VALUE = "LUCKYCARD3_VALUE";
        [SerializeField]
        private string LUCKYCARD4_VALUE = "LUCKYCARD4_VALUE";

        [SerializeField]
        private string CAN_DOUBLE_CALENDAR_REWARD = "CAN_DOUBLE_CALENDAR_REWARD";

        [SerializeField]
        private string CAN_DOUBLE_MISSION_REWARD = "CAN_DOUBLE_MISSION_REWARD";

        [SerializeField]
        private string GAMES_BETWEEN_TWO_RATE_ME = "GAMES_BETWEEN_TWO_RATE_ME";

        #endregion

        #region IMPLEMENTATION & UNITY LIFE CYCLE

        private static RemoteSettingsManager instance;

        public static RemoteSettingsManager Instance
        {
            get
            {
                // A destroyed instance also counts as missing, which triggers a fresh scene
                // search; a miss is only logged at debug level and null is returned.
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(RemoteSettingsManager)) as RemoteSettingsManager;

                    if (!instance)
                    {
                        Kilogger.Debug("A script is trying to access a RemoteSettingsManager but it doesn't exists");
                    }
                }

                return instance;
            }
        }

        private void Awake()
        {
            if (!instance)
            {
                instance = this;

            }
            else
            {
                if (instance != this)
                {
                    // Only this component is removed, not its GameObject.
                    Destroy(this);
                }
            }

            // These defaults cover reads made before the first RemoteSettings update; for the
            // non-card values they equal the fallbacks used in HandleRemoteUpdate.
            SpecificRainbowDays = "{}";

            RainbowCrontab = string.Empty;

            RateUpValue = 1f;
            RateUpDay = -1;
            RateMeActivated = false;
            card1Reward = SpinReward.g20;
            card2Reward = SpinReward.g20;
            card3Reward = SpinReward.g30;
            card4Reward = SpinReward.g40;
            canDoubleCalendarReward = false;

            canDoubleMissionReward = false;

            gamesBetweenTwoRateMe = 10;

            RemoteSettings.Updated += HandleRemoteUpdate;
        }

        private void HandleRemoteUpdate()
        {
            // Each call overwrites every property, so a key removed remotely reverts to its
            // fallback instead of keeping an older remote value.
            RateUpDay = RemoteSettings.GetInt(RATEUP_DAY, -1);
            RateUpValue = RemoteSettings.GetFloat(RATEUP_VALUE, 1f);

            RateMeActivated = RemoteSettings.GetBool(RATE_ME_ACTIVE, false);

            RainbowCrontab = RemoteSettings.GetString(RAINBOW_DAY_CRONTAB, string.Empty);

            SpecificRainbowDays = RemoteSettings.GetString(SPECIFIC_RAINBOW_DAYS, "{}");

            // The stored integer is cast straight to SpinReward; C# keeps any value, including one
            // that matches no named member.
            card1Reward = (SpinReward)RemoteSettings.GetInt(LUCKYCARD1_VALUE, 20);
            card2Reward = (SpinReward)RemoteSettings.GetInt(LUCKYCARD2_VALUE, 20);
            card3Reward = (SpinReward)RemoteSettings.GetInt(LUCKYCARD3_VALUE, 30);
            card4Reward = (SpinReward)RemoteSettings.GetInt(LUCKYCARD4_VALUE, 40);

            canDoubleCalendarReward = RemoteSettings.GetBool(CAN_DOUBLE_CALENDAR_REWARD, false);

            canDoubleMissionReward = RemoteSettings.GetBool(CAN_DOUBLE_MISSION_REWARD,false);

            gamesBetweenTwoRateMe = RemoteSettings.GetInt(GAMES_BETWEEN_TWO_RATE_ME,10);
        }

        private void OnDestroy()
        {
            // Unsubscribing from the static event stops it from calling back into this destroyed
            // component.
            RemoteSettings.Updated -= HandleRemoteUpdate;
        }

        #endregion
    }
}
