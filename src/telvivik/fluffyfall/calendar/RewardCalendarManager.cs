using System;
using quarefen.core;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.ui;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.calendar
{
    /// <summary>
    /// The daily calendar screen. Prepared with a due reward it offers the claim, then reveals
    /// the reward: a skin on the turnaround screen, gold on the reward screen. Shown without one
    /// (from the main menu) it only shows the day reached. It stays loaded when closed.
    /// </summary>
    public class RewardCalendarManager : HideableUI
    {
        [SerializeField] private Text dayText;
        [SerializeField] private Text rewardText;
        [SerializeField] private Button claimButton;
        [SerializeField] private Button closeButton;

        private RewardCalendarValue value;

        public event Action<RewardCalendarValue> OnClaimed;
        public event Action OnClosed;

        public override void Awake()
        {
            base.Awake();
            claimButton.onClick.AddListener(Claim);
            closeButton.onClick.AddListener(Close);
        }

        public void Prepare(RewardCalendarValue value)
        {
            this.value = value;
        }

        protected override void DoShow()
        {
            bool hasReward = value != null;
            int dayIndex = hasReward ? value.rewardIndex : Services.GetService<SaveService>().Save.LastRewardIndex;
            Kilogger.Info("REWARD CALENDAR :: SHOW DAY " + (dayIndex + 1) + (hasReward ? " REWARD " + value.rewardValue : " NOTHING TO CLAIM"));
            dayText.text = (dayIndex + 1).ToString();
            rewardText.text = !hasReward ? string.Empty
                : value.rewardedSkin != null ? DataManager.Instance.Translation["GET A NEW FLUFFY"]
                : (int)value.rewardValue + " G";
            claimButton.gameObject.SetActive(hasReward);
            closeButton.gameObject.SetActive(!hasReward);
        }

        protected override void DoHide()
        {
            claimButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// The claim is handed to OnClaimed (which grants and saves it) before it is revealed.
        /// </summary>
        private void Claim()
        {
            RewardCalendarValue claimed = value;
            value = null;
            if (OnClaimed != null)
            {
                OnClaimed(claimed);
            }
            Hide();
            if (claimed.rewardedSkin != null)
            {
                UIManager.Instance.TurnaroundScreen.PrepareIAPUI(Close);
                UIManager.Instance.TurnaroundScreen.Show(claimed.rewardedSkin, false, true);
            }
            else
            {
                UIManager.Instance.WinReward.Show(claimed.rewardValue, (bool doubled) => Close());
            }
        }

        /// <summary>
        /// The subscribers of one showing are dropped, since the service subscribes again each
        /// time. With none, it was opened from the main menu, which is shown again.
        /// </summary>
        private void Close()
        {
            Hide();
            // The main menu's gold counter reads the save only when told to.
            FindObjectOfType<GoldMainMenuManager>()?.UpdateGold();
            Action closed = OnClosed;
            OnClaimed = null;
            OnClosed = null;
            if (closed != null)
            {
                closed();
            }
            else
            {
                UIManager.Instance.MainMenu.Show();
            }
        }
    }
}
