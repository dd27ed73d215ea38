/*
 * Drives the end-of-run screen: each show snapshots reward, mission, tutorial and ad state into a
 * parameter object, and BuildScreen then picks one layout from a fixed priority chain and fills
 * the big buttons, which ShowButtonsCouroutine pops in with scale tweens. Button actions lock the
 * UI, update the save and analytics, set one-shot flags on the parameters and call BuildScreen
 * again, usually through OnRewardUsed. Two static counters rotate the offers across successive
 * shows, and a pending analytics pointcut is flushed whenever the screen rebuilds or the player
 * leaves.
 */
using DG.Tweening;
using quarefen.core;
using quarefen.core.remote;
using quarefen.talvetia.commons;
using quarefen.services.analytics;
using quarefen.tools.networking;
using telvivik.fluffyfall.ads;
using telvivik.fluffyfall.analytics;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.game;
using telvivik.fluffyfall.gatcha;
using telvivik.fluffyfall.luckcards;
using telvivik.fluffyfall.luckyspin;
using telvivik.fluffyfall.missions;
using telvivik.fluffyfall.notifications;
using telvivik.fluffyfall.remote;
using telvivik.fluffyfall.reward;
using telvivik.fluffyfall.rainbowday;
using telvivik.fluffyfall.services.save;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Reward = telvivik.fluffyfall.reward.Reward;
using RewardsManager = telvivik.fluffyfall.reward.RewardsManager;

namespace telvivik.fluffyfall.ui
{
    /// <summary>
    /// DoShow and DoHide override hooks of HideableUI; group, whose interactable flag is toggled
    /// throughout, also comes from that base class.
    /// </summary>
    public class EndMenuController : HideableUI
    {

        /// <summary>
        /// Hashed id of the animator bool that DoShow sets to true and DoHide sets to false;
        /// hashing once avoids string lookups on every SetBool.
        /// </summary>
        private static int MENU_IN = Animator.StringToHash("isIN");



        /// <summary>
        /// Rebuilt from scratch on every DoShow, so flags set by reward callbacks only last for the
        /// current end screen; BuildScreen dereferences it, so DoShow must run before any rebuild.
        /// </summary>
        private EndScreenParams parameters;
        /// <summary>
        /// Key passed to RewardsManager in Start to fetch the daily reward.
        /// </summary>
        private static string DAILY_REWARD = "DAILY";

        /// <summary>
        /// Static count of end screens shown, incremented at the start of each DoShow and never
        /// reset here; the tutorial retry test reads it, and its parity and remainder mod 3 rotate
        /// which offer appears.
        /// </summary>
        private static int DISPLAY_COUNT = 0;
        /// <summary>
        /// Static counter bumped on every AlternateSecondaryButton call; its parity picks the
        /// secondary button when the main one is a mission or an ad.
        /// </summary>
        private static int SECONDARY_DISPLAY_COUNT = 0;
        /// <summary>
        /// Records what the main slot offers so AlternateSecondaryButton can pick a secondary that
        /// offers something different.
        /// </summary>
        private enum MainButtonType
        {
            Gatcha,
            DailyReward,
            Mission,
            RewardedAd
        };

        /// <summary>
        /// Snapshot of the conditions that choose the layout; the Available flags describe state
        /// read at show or rebuild time, while the Unlocked and Consumed flags, goldAdWatched and
        /// shortShow are set by button callbacks to steer the next BuildScreen.
        /// </summary>
        private class EndScreenParams
        {
            public bool dailyRewardAvailable;
            /// <summary>
            /// Set only after a gold daily spin ends; BuildScreen clears it when it shows the
            /// countdown to the next reward.
            /// </summary>
            public bool dailyRewardConsumed;

            /// <summary>
            /// Refreshed on every BuildScreen from CanUnlockNewMission.
            /// </summary>
            public bool newMissionAvailable;
            /// <summary>
            /// Set when a mission has just been granted, free or after an ad; the branch that tests
            /// it clears it, so its layout shows once.
            /// </summary>
            public bool newMissionUnlocked;
            public bool missionRewardAvailable;
            /// <summary>
            /// Set after the mission reward is paid so the next rebuild offers a new mission or its
            /// countdown instead of the reward.
            /// </summary>
            public bool missionRewardUnlocked;

            /// <summary>
            /// True in the intro tutorial step while the best score is at most 10 and fewer than
            /// two end screens have been shown; within that step it is exactly the complement of
            /// ftueRewardAvailable.
            /// </summary>
            public bool ftueRetry;
            public bool ftueRewardAvailable;
            public bool ftueGatchaAvailable;
            public bool ftueFirstMission;

            /// <summary>
            /// Set once the earn-gold ad flow ends in any outcome, so later rebuilds on this screen
            /// fall through to ShowInfoButtons instead of offering the ad again.
            /// </summary>
            public bool goldAdWatched;
            /// <summary>
            /// Like the two ad flags below, re-read from AdsManager on every BuildScreen.
            /// </summary>
            public bool goldAdAvailable;

            public bool replaceMissionAdAvailable;
            public bool newMissionAdAvailable;

            /// <summary>
            /// When true ShowButtonsCouroutine skips the start delay; callbacks set it and nothing
            /// here resets it, so it stays on until DoShow creates new parameters.
            /// </summary>
            public bool shortShow;

            public MainButtonType mainButton;
        }

        [Header("Animation")]
        [SerializeField]
        private Animator endMenuAnimator;
        /// <summary>
        /// Duration of each DOScale pop-in tween.
        /// </summary>
        [SerializeField, Range(0, 3)]
        private float buttonAnimationTime;
        /// <summary>
        /// Wait before the main slots appear, skipped when shortShow is set.
        /// </summary>
        [SerializeField, Range(0, 3)]
        private float buttonStartAnimationDelay;
        /// <summary>
        /// Gap between the main slots' tweens and the secondary slots' tweens.
        /// </summary>
        [SerializeField, Range(0, 3)]
        private float secondaryButtonDelay;

        [Header("Buttons Config")]
        [SerializeField]
        private BigButton.BigButtonData dailyRewardButtonData;
        [SerializeField]
        private BigButton.BigButtonData EarnGoldButtonData;
        [SerializeField]
        private BigButton.BigButtonData gatchaButton;
        [SerializeField]
        private BigButton.BigButtonData gatchaRainbowButton;
        /// <summary>
        /// Its subText is the translation key that receives the formatted countdown every second.
        /// </summary>
        [SerializeField]
        private BigButton.BigButtonData timeToReward;
        /// <summary>
        /// Its subText is the key that receives the gold still missing for a gatcha.
        /// </summary>
        [SerializeField]
        private BigButton.BigButtonData goldToGatcha;

        [Header("Missions Buttons Config")]
        [SerializeField]
        private BigButton.BigButtonData missionCompletionStatus;
        [SerializeField]
        private BigButton.BigButtonData switchMissionButton;
        [SerializeField]
        private BigButton.BigButtonData missionCompleteButton;
        [SerializeField]
        private BigButton.BigButtonData mewMissionButton;
        /// <summary>
        /// Its subText is the key that receives the countdown to the next mission.
        /// </summary>
        [SerializeField]
        private BigButton.BigButtonData timeToMissionButton;

        [Header("Masks")]
        [SerializeField]
        private GameObject ReplayBlockingMask;
        [SerializeField]
        private GameObject ReplayBlockingMaskHand;
        [SerializeField]
        private GameObject SpinBlockingMask;
        [SerializeField]
        private GameObject SpinBlockingMaskHand;
        [SerializeField]
        private GameObject GatchaBlockingMask;
        [SerializeField]
        private GameObject GatchaBlockingMaskHand;

        [Header("Always on Buttons ")]
        [SerializeField]
        private Button playAgainButton;
        [SerializeField]
        private Button LeaderboardButton;
        [SerializeField]
        private Button backButton;

        /// <summary>
        /// Regular main and secondary slots; each layout activates the ones it uses after
        /// BuildScreen has hidden all four.
        /// </summary>
        [SerializeField]
        private BigButton mainBigButton;
        [SerializeField]
        private BigButton secondaryBigButton;

        /// <summary>
        /// Alternate slots for mission progress, used by the new-mission branches, the info
        /// rotation and the replace-mission layout.
        /// </summary>
        [SerializeField]
        private BigButton mainMissionBigButton;
        [SerializeField]
        private BigButton secondaryMissionBigButton;

        /// <summary>
        /// Fetched once in Start; IsAvailable feeds the layout choice, Use marks it claimed and
        /// AvailabilityTime drives the countdown.
        /// </summary>
        private Reward dailyReward;

        /// <summary>
        /// Analytics event for an ad offer on screen; it is sent marked triggered and skipped or
        /// not once the ad resolves, or sent as it stands when the screen rebuilds or the player
        /// replays or leaves, and cleared after sending so it goes out once.
        /// </summary>
        private PointcutEvent pointcutEvent;

        private SaveService saveService;

        /// <summary>
        /// DoShow relies on saveService and dailyReward set here, so Start must have run before the
        /// first show.
        /// </summary>
        private void Start()
        {
            saveService = Services.GetService<SaveService>();

            dailyReward = RewardsManager.Instance.GetReward(DAILY_REWARD);

            playAgainButton.onClick.AddListener(() => 
            { 
                PlayAgain(); 
            });

            backButton.onClick.AddListener(() =>
            {
                // Switches audio to the main state before quitting the run.
                AudioManager.Instance.CurrentState = AudioManager.GameStates.Main;
                BackToMenu();
            });

            LeaderboardButton.onClick.AddListener(() =>
            {
                // Unauthenticated players are asked to sign in first; the leaderboard opens only
                // if sign-in succeeds, and a failure does nothing.
                if (DataManager.Instance.IsUserAuthenticated)
                {
                    Social.ShowLeaderboardUI();
                }
                else
                {
                    DataManager.Instance.UserRequestedAuthentication((success, msg) =>
                    {
                        if (success)
                        {
                            Social.ShowLeaderboardUI();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Order matters: the count is bumped before parameters are built because the tutorial
        /// tests read it, and the parameters must exist before BuildScreen uses them.
        /// </summary>
        protected override void DoShow()
        {
            DISPLAY_COUNT++;

            UIManager.Instance.GameUI.SetScoreShown();

            // Starts the enter state; DoHide sets the same bool back to false.
            endMenuAnimator.SetBool(MENU_IN, true);

            LeaderboardButton.gameObject.SetActive(true);

            GetEndScreenParameters();

            BuildScreen();
        }

        /// <summary>
        /// Builds a fresh parameter set, dropping every flag left by the previous screen.
        /// </summary>
        private void GetEndScreenParameters()
        {
            // Tutorial example: in the intro step with a best score of 7, the first end screen
            // (count 1) gives ftueRetry and the second (count 2) gives ftueRewardAvailable; a best
            // score of 11 gives the reward at once. ftueGatchaAvailable needs the step after the
            // daily reward and enough gold for one gatcha.
            parameters = new EndScreenParams
            {
                dailyRewardAvailable = dailyReward.IsAvailable,
                dailyRewardConsumed = false,

                ftueRetry = saveService.Global.content.FTUEStep == GlobalData.FTUEStep.Intro && (saveService.Save.BestScore <= 10 && DISPLAY_COUNT < 2),
                ftueFirstMission = saveService.Global.content.firstMissionCollected == false && MissionsAndAchievementsManager.Instance.IsComplete,
                ftueRewardAvailable = saveService.Global.content.FTUEStep == GlobalData.FTUEStep.Intro && (saveService.Save.BestScore > 10 || DISPLAY_COUNT >= 2),
                ftueGatchaAvailable = saveService.Global.content.FTUEStep == GlobalData.FTUEStep.DailyRewardCollected && saveService.Save.Gold >= GatchaManager.GATCHA_COST,

                missionRewardAvailable = MissionsAndAchievementsManager.Instance.IsComplete,
                missionRewardUnlocked = false,
                newMissionUnlocked = false,
            };
        }

        /// <summary>
        /// Lays out the screen from scratch and is re-entered after every button flow that
        /// rebuilds; in this class it is the only place that sets canBackButton back to true,
        /// undoing the lock those flows apply.
        /// </summary>
        private void BuildScreen()
        {
            // An ad offer still pending from the previous layout is reported before the new layout
            // can register another.
            if(pointcutEvent != null){
                Services.GetService<AnalyticsService>().SendEvent(pointcutEvent);
            }
            pointcutEvent = null;

            // Every mask and big button is hidden first, so each branch only turns on what it
            // needs.
            ReplayBlockingMask.SetActive(false);
            ReplayBlockingMaskHand.SetActive(false);
            GatchaBlockingMask.SetActive(false);
            GatchaBlockingMaskHand.SetActive(false);
            SpinBlockingMask.SetActive(false);
            SpinBlockingMaskHand.SetActive(false);

            mainBigButton.gameObject.SetActive(false);
            secondaryBigButton.gameObject.SetActive(false);

            mainMissionBigButton.gameObject.SetActive(false);
            secondaryMissionBigButton.gameObject.SetActive(false);

            // Mission and ad availability can change while the screen is open, so they are re-read
            // on every rebuild instead of at show time.
            parameters.newMissionAvailable = MissionsAndAchievementsManager.Instance.CanUnlockNewMission;
            parameters.newMissionAdAvailable = AdsManager.Instance.IsAdAvailable(AdsVideoEnum.endgame_new_mission);
            parameters.goldAdAvailable = AdsManager.Instance.IsAdAvailable(AdsVideoEnum.endgame_earn_gold);
            parameters.replaceMissionAdAvailable = AdsManager.Instance.IsAdAvailable(AdsVideoEnum.endgame_replace_mission);

            // Stops countdowns and any show animation left from the previous layout so they cannot
            // overwrite the new buttons.
            StopAllCoroutines();

            UIManager.Instance.canBackButton = true;

            // The first matching branch wins: tutorial steps, a claimable daily reward, a mission
            // reward, a new mission, then the one-shot follow-ups set by callbacks, then rotating
            // ad offers, with ShowInfoButtons as the fallback.
            if (parameters.ftueRewardAvailable) //ONLY IF FTUE DAILY REWARD IS AVAILABLE
            {
                FTUEDailyReward();
            }
            else if (parameters.ftueRetry) //ONLY IF FTUE RETRY IS AVAILABLE
            {
                // Shows only the replay mask and its hand; both big buttons stay hidden and no
                // pop-in runs.
                FTUERetry();
            }
            else if (parameters.ftueGatchaAvailable) //ONLY IF FTUE GATCHA IS READY
            {
                FTUEGatchaButton();
            }
            else if (parameters.dailyRewardAvailable) //ONLY IF DAILY REWARD IS AVAILABLE
            {
                ShowButtonsWithDailyReward();
            }
            else if (parameters.missionRewardAvailable)
            {
                ShowMissionReward();
            }
            else if (parameters.newMissionAvailable)
            {
                // Grants the mission immediately and marks it unlocked; the progress button below
                // shows it with the new marker.
                UnlockMission();

                SetupMissionProgressButton(mainMissionBigButton, true);

                parameters.mainButton = MainButtonType.Mission;
                AlternateSecondaryButton();

                StartCoroutine(ShowButtonsCouroutine());
            }
            else if (parameters.newMissionUnlocked)
            {
                // Cleared so this follow-up layout shows once; a later rebuild moves on down the
                // chain.
                parameters.newMissionUnlocked = false;

                SetupMissionProgressButton(mainMissionBigButton, true);

                parameters.mainButton = MainButtonType.Mission;
                AlternateSecondaryButton();

                StartCoroutine(ShowButtonsCouroutine());
            }
            else if (parameters.dailyRewardConsumed)
            {
                parameters.dailyRewardConsumed = false;

                // After a claimed spin the main slot shows the countdown to the next daily reward.
                parameters.mainButton = MainButtonType.DailyReward;
                SetupTimeToRewardButton(mainBigButton);

                AlternateSecondaryButton();

                StartCoroutine(ShowButtonsCouroutine());
            }
            else if (parameters.missionRewardUnlocked)
            {
                parameters.missionRewardUnlocked = false;

                parameters.mainButton = MainButtonType.Mission;

                // With an ad the player may take a new mission now and the countdown moves to the
                // secondary slot; without one the countdown takes the main slot and a secondary
                // offer is rotated in.
                if (parameters.newMissionAdAvailable)
                {
                    SetupNewMissionButton(mainBigButton);

                    SetupTimeToMissionButton(secondaryBigButton);
                }
                else
                {
                    SetupTimeToMissionButton(mainBigButton);

                    AlternateSecondaryButton();
                }

                StartCoroutine(ShowButtonsCouroutine());
            }
            else if (parameters.goldAdWatched)
            {
                ShowInfoButtons();
            }
            else if (DISPLAY_COUNT % 2 == 1 && parameters.goldAdAvailable)
            {
                ShowButtonsWithAd();
            }
            else if(DISPLAY_COUNT % 2 == 0 && (parameters.replaceMissionAdAvailable || parameters.newMissionAdAvailable) )
            {
                ShowMissionButtons();
            }
            else
            {
                ShowInfoButtons();
            }
        }

        private void FTUERetry()
        {
            ReplayBlockingMask.SetActive(true);
            ReplayBlockingMaskHand.SetActive(true);
        }

        /// <summary>
        /// Tutorial variant of the gatcha offer: it uses the rainbow-day data when that day is
        /// active, opens the tutorial gatcha and shows the gatcha mask.
        /// </summary>
        private void FTUEGatchaButton()
        {
            mainBigButton.gameObject.SetActive(true);

            var gatchaData = RainbowDayManager.Instance.IsRainbowDay ? gatchaRainbowButton : gatchaButton;
            gatchaData.mainText = DataManager.Instance.Translation[gatchaData.mainText];
            gatchaData.subText = DataManager.Instance.Translation[gatchaData.subText];
            mainBigButton.SetData(gatchaData, () =>
            {
                ApplicationManager.Instance.OpenFTUEGatcha();
            });

            GatchaBlockingMask.SetActive(true);
            GatchaBlockingMaskHand.SetActive(true);
            StartCoroutine(ShowButtonsCouroutine());
        }

        /// <summary>
        /// Offers the tutorial daily spin as the only big button, hides the score for the tutorial
        /// and shows the spin mask.
        /// </summary>
        private void FTUEDailyReward()
        {
            secondaryBigButton.gameObject.SetActive(false);

            mainBigButton.gameObject.SetActive(true);
            BigButton.BigButtonData rewardData = dailyRewardButtonData;
            rewardData.mainText = DataManager.Instance.Translation[rewardData.mainText];
            rewardData.subText = DataManager.Instance.Translation[rewardData.subText];
            mainBigButton.SetData(rewardData, () =>
            {
                UseFTUEDailyReward();
            });

            UIManager.Instance.GameUI.SetScoreHiddenFTUE();

            SpinBlockingMask.SetActive(true);
            SpinBlockingMaskHand.SetActive(true);
            StartCoroutine(ShowButtonsCouroutine());
        }

        /// <summary>
        /// Claims the daily reward and stores its state in the save before the spin opens; the back
        /// button and group stay locked until the spin callbacks rebuild the screen. The spin gets
        /// true here where UseDailyReward passes false.
        /// </summary>
        private void UseFTUEDailyReward()
        {
            secondaryBigButton.gameObject.SetActive(false);
            mainMissionBigButton.gameObject.SetActive(false);
            secondaryMissionBigButton.gameObject.SetActive(false);

            group.interactable = false;

            dailyReward.Use();
            saveService.Save.SetRewardSave(dailyReward.Save);

            UIManager.Instance.canBackButton = false;
            UIManager.Instance.LuckySpin.Show(OnLuckySpinCompleteFTUE, OnSpinRewardSetFTUE, true);
        }

        /// <summary>
        /// Runs when the tutorial spin finishes; the popup offers no doubling, and its close
        /// callback unlocks the screen, credits the gold to the HUD counter and rebuilds.
        /// </summary>
        private void OnLuckySpinCompleteFTUE(SpinReward spinRward)
        {
            UIManager.Instance.WinReward.Show(spinRward, false, (doubleReward) =>
            {
                NotificationsManager.Instance.Init();

                group.interactable = true;
                StopAllCoroutines();

                UIManager.Instance.GameUI.AddGolds((int)spinRward);

                // OnSpinRewardSetFTUE has already moved the tutorial step on, so recomputing this
                // from gold lets the next layout lead straight to the tutorial gatcha when the
                // spin paid enough.
                parameters.ftueRewardAvailable = false;
                parameters.ftueGatchaAvailable = saveService.Save.Gold >= GatchaManager.GATCHA_COST;
                parameters.shortShow = true;
                BuildScreen();
            });
        }

        /// <summary>
        /// Applies the tutorial spin to persistent data: advances the tutorial step, adds the
        /// reward's integer value as gold and saves both game and global data.
        /// </summary>
        private void OnSpinRewardSetFTUE(SpinReward spinRward)
        {
            saveService.Global.content.FTUEStep = GlobalData.FTUEStep.DailyRewardCollected;

            //ADD GOLD
            saveService.Save.AddGold((int)spinRward);

            //SAVE GAME
            saveService.SaveGame((success) =>
            {
                Kilogger.Debug("GAME SAVED AFTER REWARDED GOLD");
            }, true);

            saveService.SaveGlobal(() =>
            {
                Kilogger.Debug("GLOBAL DATA SAVED AFTER REWARDED GOLD");
            });
        }

        /// <summary>
        /// Fallback layout without ads. With enough gold the gatcha leads; otherwise the show count
        /// mod 3 rotates: 0 shows the gold still needed, 1 shows mission progress if a mission is
        /// active, anything else the daily countdown. Example: count 4 gives 1, so progress if a
        /// mission is active, else the countdown.
        /// </summary>
        private void ShowInfoButtons()
        {
            if (saveService.Save.Gold >= GatchaManager.GATCHA_COST)
            {
                parameters.mainButton = MainButtonType.Gatcha;
                SetupGatchaButton(mainBigButton);

                AlternateSecondaryButton();
            }
            else if (DISPLAY_COUNT % 3 == 0)
            {
                // Marked Gatcha so the secondary becomes the daily countdown instead of a second
                // gatcha offer.
                parameters.mainButton = MainButtonType.Gatcha;
                SetupGoldToGatchaButton(mainBigButton);

                AlternateSecondaryButton();
            }
            else if (DISPLAY_COUNT % 3 == 1 && MissionsAndAchievementsManager.Instance.IsMissionActive)
            {
                parameters.mainButton = MainButtonType.Mission;
                // Progress goes in the mission slot, without the new marker.
                SetupMissionProgressButton(mainMissionBigButton, false);

                AlternateSecondaryButton();
            }
            else
            {
                parameters.mainButton = MainButtonType.DailyReward;
                SetupTimeToRewardButton(mainBigButton);

                AlternateSecondaryButton();
            }

            StartCoroutine(ShowButtonsCouroutine());
        }

        /// <summary>
        /// Mission ad layout: with an active mission the ad replaces it, otherwise the ad grants
        /// one; when the needed ad is missing the non-ad button takes the main slot.
        /// </summary>
        private void ShowMissionButtons()
        {
            parameters.mainButton = MainButtonType.Mission;

            if (MissionsAndAchievementsManager.Instance.IsMissionActive)
            {
                if (parameters.replaceMissionAdAvailable)
                {
                    SetupReplaceMissionButton(mainBigButton);
                    // The secondary is filled directly here, so AlternateSecondaryButton is not
                    // called and its counter does not advance.
                    SetupMissionProgressButton(secondaryMissionBigButton, false);
                }
                else
                {
                    SetupMissionProgressButton(mainBigButton, false);
                    AlternateSecondaryButton();
                }
            }
            else
            {
                if (parameters.newMissionAdAvailable)
                {
                    SetupNewMissionButton(mainBigButton);

                    SetupTimeToMissionButton(secondaryBigButton);
                }
                else
                {
                    SetupTimeToMissionButton(mainBigButton);

                    AlternateSecondaryButton();
                }
            }

            StartCoroutine(ShowButtonsCouroutine());
        }

        /// <summary>
        /// Picks the secondary offer from the main slot's type. The counter is incremented before
        /// the test, so starting from 0 the first call sees 1 (odd) and shows the daily countdown
        /// for mission and ad layouts, and the next sees 2 and shows the gatcha or the gold still
        /// needed.
        /// </summary>
        private void AlternateSecondaryButton()
        {
            SECONDARY_DISPLAY_COUNT++;

            switch (parameters.mainButton)
            {
                case MainButtonType.DailyReward:
                    {
                        // CanSpend decides between a usable gatcha offer and the gold-needed hint.
                        if (saveService.Save.CanSpend(GatchaManager.GATCHA_COST))
                        {
                            SetupGatchaButton(secondaryBigButton);
                        }
                        else
                        {
                            SetupGoldToGatchaButton(secondaryBigButton);
                        }
                    }
                    break;
                case MainButtonType.Gatcha:
                    {
                        SetupTimeToRewardButton(secondaryBigButton);
                    }
                    break;
                case MainButtonType.Mission:
                    {
                        if (SECONDARY_DISPLAY_COUNT % 2 == 0)
                        {
                            if (saveService.Save.CanSpend(GatchaManager.GATCHA_COST))
                            {
                                SetupGatchaButton(secondaryBigButton);
                            }
                            else
                            {
                                SetupGoldToGatchaButton(secondaryBigButton);
                            }
                        }
                        else if (SECONDARY_DISPLAY_COUNT % 2 == 1)
                        {
                            SetupTimeToRewardButton(secondaryBigButton);
                        }
                    }
                    break;
                case MainButtonType.RewardedAd:
                    {
                        if (SECONDARY_DISPLAY_COUNT % 2 == 0)
                        {
                            if (saveService.Save.CanSpend(GatchaManager.GATCHA_COST))
                            {
                                SetupGatchaButton(secondaryBigButton);
                            }
                            else
                            {
                                SetupGoldToGatchaButton(secondaryBigButton);
                            }
                        }
                        else 
                        {
                            SetupTimeToRewardButton(secondaryBigButton);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The mission reward is the only big button; claiming it goes through UseMissionReward.
        /// </summary>
        private void ShowMissionReward()
        {
            parameters.mainButton = MainButtonType.Mission;

            secondaryBigButton.gameObject.SetActive(false);
            SetupMissionRewardButton(mainBigButton);

            StartCoroutine(ShowButtonsCouroutine());
        }

        /// <summary>
        /// Earn-gold ad layout: SetupAdButton fills the main slot and registers the pointcut for
        /// this offer.
        /// </summary>
        private void ShowButtonsWithAd()
        {
            parameters.mainButton = MainButtonType.RewardedAd;

            SetupAdButton();

            AlternateSecondaryButton();
            StartCoroutine(ShowButtonsCouroutine());
        }

        /// <summary>
        /// The claimable daily reward is the only big button.
        /// </summary>
        private void ShowButtonsWithDailyReward()
        {
            parameters.mainButton = MainButtonType.DailyReward;
            secondaryBigButton.gameObject.SetActive(false);
            SetupDailyRewardButton(mainBigButton);

            StartCoroutine(ShowButtonsCouroutine());
        }


        /// <summary>
        /// Animates in whichever of the four slots are active. Each is first set to scale (1, 0,
        /// 1), flat in height, then layouts are rebuilt between two end-of-frame waits so positions
        /// include the newly active buttons before they grow to full scale.
        /// </summary>
        private IEnumerator ShowButtonsCouroutine()
        {
            if(mainBigButton.gameObject.activeInHierarchy)
                mainBigButton.transform.localScale = Vector3.right + Vector3.forward;
            if(secondaryBigButton.gameObject.activeInHierarchy)
                secondaryBigButton.transform.localScale = Vector3.right + Vector3.forward;

            if(mainMissionBigButton.gameObject.activeInHierarchy)
                mainMissionBigButton.transform.localScale = Vector3.right + Vector3.forward;
            if(secondaryMissionBigButton.gameObject.activeInHierarchy)
                secondaryMissionBigButton.transform.localScale = Vector3.right + Vector3.forward;

            // Collected before the waits, so only layout groups active at this point are rebuilt.
            LayoutGroup[] layouts = GetComponentsInChildren<LayoutGroup>();
            
            yield return new WaitForEndOfFrame();
            foreach (LayoutGroup l in layouts)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(l.GetComponent<RectTransform>());
            }
            yield return new WaitForEndOfFrame();

            var audioSourceButtons = GetComponent<AudioSource>();

            // Rebuilds after a finished action skip the opening delay.
            if (!parameters.shortShow)
                yield return new WaitForSeconds(buttonStartAnimationDelay);

            // The main slots pop in together, each playing the same sound; the secondary slots
            // follow after secondaryButtonDelay.
            if (mainBigButton.gameObject.activeInHierarchy)
            {
                audioSourceButtons.Play();
                mainBigButton.transform.DOScale(Vector3.one, buttonAnimationTime);
            }


            if (mainMissionBigButton.gameObject.activeInHierarchy)
            {
                audioSourceButtons.Play();
                mainMissionBigButton.transform.DOScale(Vector3.one, buttonAnimationTime);
            }

            yield return new WaitForSeconds(secondaryButtonDelay);

            if (secondaryBigButton.gameObject.activeInHierarchy)
            {
                audioSourceButtons.Play();
                secondaryBigButton.transform.DOScale(Vector3.one, buttonAnimationTime);
            }

            if (secondaryMissionBigButton.gameObject.activeInHierarchy)
            {
                audioSourceButtons.Play();
                secondaryMissionBigButton.transform.DOScale(Vector3.one, buttonAnimationTime);
            }
        }

        /// <summary>
        /// Fills a slot with the current mission: the description is translated with the objective
        /// inserted and the subtext reads progress over objective, such as 3 / 10. Progress,
        /// objective and the new flag also go to SetData, and no click action is attached.
        /// </summary>
        private void SetupMissionProgressButton(BigButton button, bool newMission)
        {
            button.gameObject.SetActive(true);
            BigButton.BigButtonData modifiedData = missionCompletionStatus;

            modifiedData.mainText = DataManager.Instance.Translation.GetTranslation(MissionsAndAchievementsManager.Instance.CurrentMission.text, new string[] { "" + MissionsAndAchievementsManager.Instance.Objective });
            modifiedData.subText = "" + MissionsAndAchievementsManager.Instance.Progession + " / " + MissionsAndAchievementsManager.Instance.Objective;

            button.SetData(modifiedData, null, MissionsAndAchievementsManager.Instance.Progession, MissionsAndAchievementsManager.Instance.Objective, newMission);
        }

        /// <summary>
        /// Registers the replace-mission offer for analytics and makes the button start the
        /// rewarded ad that swaps the current mission.
        /// </summary>
        private void SetupReplaceMissionButton(BigButton button)
        {
            this.pointcutEvent = new PointcutEvent(){ pointcut = AdsVideoEnum.endgame_replace_mission.ToString() };

            button.gameObject.SetActive(true);
            BigButton.BigButtonData modifiedData = switchMissionButton;

            modifiedData.mainText = DataManager.Instance.Translation[modifiedData.mainText];
            modifiedData.subText = DataManager.Instance.Translation[modifiedData.subText];

            button.SetData(modifiedData, () =>
            {
                GetNewMissionOnAds(true);
            });
        }

        /// <summary>
        /// Registers the new-mission offer for analytics and makes the button start the rewarded ad
        /// that grants a mission.
        /// </summary>
        private void SetupNewMissionButton(BigButton button)
        {
            this.pointcutEvent = new PointcutEvent(){ pointcut = AdsVideoEnum.endgame_new_mission.ToString() };

            button.gameObject.SetActive(true);
            BigButton.BigButtonData modifiedData = mewMissionButton;

            modifiedData.mainText = DataManager.Instance.Translation[modifiedData.mainText];
            modifiedData.subText = DataManager.Instance.Translation[modifiedData.subText];

            button.SetData(modifiedData, () =>
            {
                GetNewMissionOnAds(false);
            });
        }

        /// <summary>
        /// Shows the countdown to the next free mission. At zero the mission is created, applied
        /// and saved, this button is hidden and progress appears in the mission slot marked new;
        /// BuildScreen's StopAllCoroutines cancels the countdown if the layout changes first.
        /// </summary>
        private void SetupTimeToMissionButton(BigButton button)
        {
            button.gameObject.SetActive(true);
            BigButton.BigButtonData modifiedData = timeToMissionButton;

            modifiedData.mainText = DataManager.Instance.Translation[modifiedData.mainText];
            button.SetData(modifiedData, null);

            // The subText key, still untranslated, serves as the format key for each tick.
            StartCoroutine(UpdateRemainingTime(button,
                MissionsAndAchievementsManager.Instance.TimeForNextMission - DateTime.UtcNow,
                modifiedData.subText,
                () =>
                {
                    MissionsAndAchievementsManager.Instance.NewMission();
                    MissionsAndAchievementsManager.Instance.ApplyChanges();
                    saveService.SaveGame((successSave) =>
                    {
                        Kilogger.Debug("GAME SAVED AFTER NEW MISSION :" + successSave);
                    }, false);

                    button.gameObject.SetActive(false);
                    SetupMissionProgressButton(mainMissionBigButton, true);
                }));
        }

        /// <summary>
        /// Counts down once per scaled second, writing H:MM:SS into the translation key, then calls
        /// back. The do-while shows the text at least once, so a time already at or below zero
        /// still waits one second before the callback. Example: 1 h 5 min 9 s shows 1:05:09, then
        /// 1:05:08 and so on.
        /// </summary>
        private IEnumerator UpdateRemainingTime(BigButton button, TimeSpan remainingTime, string translationKey, Action callback)
        {
            do
            {
                // Uses the hours component of the span, with minutes and seconds padded to two
                // digits.
                var remainingTimeText = remainingTime.Hours + ":" + remainingTime.Minutes.ToString("d2") + ":" + remainingTime.Seconds.ToString("d2");
                button.UpdateSubText(DataManager.Instance.Translation.GetTranslation(translationKey, new string[] { remainingTimeText }));

                yield return new WaitForSeconds(1);

                // The remaining time is decremented locally, not recomputed from the target time.
                remainingTime = remainingTime.Subtract(new TimeSpan(0,0,1));
            } while (remainingTime > TimeSpan.Zero);

            callback();
        }

        /// <summary>
        /// Mission reward claim button; its action runs UseMissionReward.
        /// </summary>
        private void SetupMissionRewardButton(BigButton button)
        {
            button.gameObject.SetActive(true);
            BigButton.BigButtonData modifiedData = missionCompleteButton;

            modifiedData.mainText = DataManager.Instance.Translation[modifiedData.mainText];
            modifiedData.subText = DataManager.Instance.Translation[modifiedData.subText];

            button.SetData(modifiedData, () =>
            {
                UseMissionReward();
            });
        }

        /// <summary>
        /// Shows how much gold is still missing: with a gatcha cost of 100 and 60 gold the key
        /// receives 40.
        /// </summary>
        private void SetupGoldToGatchaButton(BigButton button)
        {
            button.gameObject.SetActive(true);
            BigButton.BigButtonData modifiedData = goldToGatcha;

            modifiedData.mainText = DataManager.Instance.Translation[modifiedData.mainText];

            
            var remainingGoldNeeded = GatchaManager.GATCHA_COST - saveService.Save.Gold;
            modifiedData.subText = DataManager.Instance.Translation.GetTranslation(modifiedData.subText, new string[] { remainingGoldNeeded.ToString() } );

            button.SetData(modifiedData, null);
        }

        /// <summary>
        /// Daily reward claim button; the daily countdown also installs it in its own slot when it
        /// expires.
        /// </summary>
        private void SetupDailyRewardButton(BigButton button)
        {
            button.gameObject.SetActive(true);
            var rewardData = dailyRewardButtonData;

            rewardData.mainText = DataManager.Instance.Translation[rewardData.mainText];
            rewardData.subText = DataManager.Instance.Translation[rewardData.subText];

            button.SetData(rewardData, () =>
            {
                UseDailyReward();
            });
        }

        /// <summary>
        /// Countdown to the next daily reward; on expiry the same slot turns into the claim button.
        /// </summary>
        private void SetupTimeToRewardButton(BigButton button)
        {
            button.gameObject.SetActive(true);
            BigButton.BigButtonData modifiedData = timeToReward;

            modifiedData.mainText = DataManager.Instance.Translation[modifiedData.mainText];
            button.SetData(modifiedData, null);

            StartCoroutine(UpdateRemainingTime(button,
                dailyReward.AvailabilityTime - DateTime.UtcNow,
                timeToReward.subText,
                () => 
                {
                    SetupDailyRewardButton(button);
                }));
        }

        /// <summary>
        /// Regular gatcha offer, using the rainbow-day data when that day is active.
        /// </summary>
        private void SetupGatchaButton(BigButton button)
        {
            button.gameObject.SetActive(true);
            var gatchaData = RainbowDayManager.Instance.IsRainbowDay ? gatchaRainbowButton : gatchaButton;
            gatchaData.mainText = DataManager.Instance.Translation[gatchaData.mainText];
            gatchaData.subText = DataManager.Instance.Translation[gatchaData.subText];
            button.SetData(gatchaData, () =>
            {
                ApplicationManager.Instance.OpenGatcha();
            });
        }

        /// <summary>
        /// Earn-gold ad offer in the main slot; the pointcut is registered here and resolved in
        /// WatchAdToEarnGold or the next rebuild.
        /// </summary>
        private void SetupAdButton()
        {
            pointcutEvent = new PointcutEvent(){ pointcut = AdsVideoEnum.endgame_earn_gold.ToString() };

            mainBigButton.gameObject.SetActive(true);
            BigButton.BigButtonData modifiedData = EarnGoldButtonData;

            modifiedData.mainText = DataManager.Instance.Translation[modifiedData.mainText];
            modifiedData.subText = DataManager.Instance.Translation[modifiedData.subText];

            mainBigButton.SetData(modifiedData, () => { WatchAdToEarnGold(); });
        }

        /// <summary>
        /// Runs only when an animator is assigned; stopping coroutines ends countdowns and pending
        /// pop-ins before the menu animates out.
        /// </summary>
        protected override void DoHide()
        {
            if (endMenuAnimator)
            {
                Kilogger.Debug("HIDE END MENU");
                StopAllCoroutines();
                endMenuAnimator.SetBool(MENU_IN, false);
            }
        }

        /// <summary>
        /// Reports a pending ad offer before the run restarts, then shows the score again and
        /// starts a new game.
        /// </summary>
        private void PlayAgain()
        {
            if(pointcutEvent != null){
                Services.GetService<AnalyticsService>().SendEvent(pointcutEvent);
                pointcutEvent = null;
            }

            UIManager.Instance.GameUI.SetScoreShown();

            GameManager.Instance.StartGame(false);
        }

        /// <summary>
        /// Same pointcut flush before quitting to the menu.
        /// </summary>
        private void BackToMenu()
        {
            if(pointcutEvent != null){
                Services.GetService<AnalyticsService>().SendEvent(pointcutEvent);
                pointcutEvent = null;
            }

            GameManager.Instance.QuitGame();
        }

        /// <summary>
        /// Rewarded-ad flow for a new or replacement mission. The screen is locked and all big
        /// buttons hidden; every outcome re-enables the group, sets shortShow and rebuilds, and
        /// BuildScreen restores the back button.
        /// </summary>
        private void GetNewMissionOnAds(bool isReplacingMission)
        {
            UIManager.Instance.canBackButton = false;
            group.interactable = false;
            mainBigButton.gameObject.SetActive(false);
            secondaryBigButton.gameObject.SetActive(false);
            mainMissionBigButton.gameObject.SetActive(false);
            secondaryMissionBigButton.gameObject.SetActive(false);

            // Offline, no ad is attempted and a popup explains why before the rebuild.
            if (InternetConnectivityChecker.Instance.IsConnectedToInternet)
            {
                AdsManager.Instance.ShowRewardedAd((success) =>
                {
                    if (success)
                    {
                        //TRACK ANALYTICS - SEEN AD

                        if(pointcutEvent != null){
                            pointcutEvent.triggered = true;
                            pointcutEvent.skipped = false;
                            Services.GetService<AnalyticsService>().SendEvent(pointcutEvent);
                            pointcutEvent = null;
                        }

                        group.interactable = true;

                        // The mission is granted only after the ad completes, then applied and
                        // saved.
                        MissionsAndAchievementsManager.Instance.NewMission();
                        MissionsAndAchievementsManager.Instance.ApplyChanges();
                        saveService.SaveGame((successSave) =>
                        {
                            Kilogger.Debug("GAME SAVED AFTER NEW MISSION :" + successSave);
                        }, false);

                        // Makes the rebuild show the new mission's progress, unless an earlier
                        // branch matches first.
                        parameters.newMissionUnlocked = true;
                        parameters.shortShow = true;
                        BuildScreen();
                    }
                    else
                    {
                        if(pointcutEvent != null){
                            pointcutEvent.triggered = true;
                            pointcutEvent.skipped = true;
                            Services.GetService<AnalyticsService>().SendEvent(pointcutEvent);
                            pointcutEvent = null;
                        }

                        group.interactable = true;
                         parameters.shortShow = true;
                        BuildScreen();
                    }
                }, isReplacingMission ? AdsVideoEnum.endgame_replace_mission : AdsVideoEnum.endgame_new_mission);
            }
            else
            {
                UIManager.Instance.Popup.DisplayPopup(DataManager.Instance.Translation["NO INTERNET"],
                    DataManager.Instance.Translation["OK"], () =>
                     {
                         group.interactable = true;
                         parameters.shortShow = true;
                         BuildScreen();
                     });
            }
        }

        /// <summary>
        /// Pays the fixed 50-gold mission reward. The popup may offer doubling only when remote
        /// data allows it and a double-reward ad is available; the save is updated when the popup
        /// closes, before any ad.
        /// </summary>
        private void UseMissionReward()
        {
            UIManager.Instance.canBackButton = false;
            group.interactable = true;

            mainBigButton.gameObject.SetActive(false);
            secondaryBigButton.gameObject.SetActive(false);
            mainMissionBigButton.gameObject.SetActive(false);
            secondaryMissionBigButton.gameObject.SetActive(false);

            MissionsAndAchievementsManager.Instance.SetMissionRewarded();
            var missionsRemoteData = RemoteModels.GetRemoteModel<MissionsRemoteData>();
            bool canDoubleReward = missionsRemoteData.CanDoubleMissionReward && AdsManager.Instance.IsAdAvailable(AdsVideoEnum.mission_double_reward);
            UIManager.Instance.WinReward.Show(SpinReward.g50, canDoubleReward, (doubleReward) =>
            {
                // The base 50 is saved before any doubling, so a skipped or failed ad still leaves
                // it in the save.
                saveService.Save.AddGold(50);
                MissionsAndAchievementsManager.Instance.ApplyChanges();
                saveService.SaveGame((success) =>
                {
                    Kilogger.Debug("GAME SAVED AFTER MISSION REWARDED");
                }, true);

                // Moves the next rebuild from the reward layout to the new-mission or countdown
                // layout.
                parameters.missionRewardUnlocked = true;
                parameters.missionRewardAvailable = false;

                if (doubleReward)
                {
                    WatchAdToDoubleMissionReward();
                }
                else
                {
                    // Created untriggered and sent at once by the rebuild that OnRewardUsed
                    // starts, recording the declined double offer.
                    pointcutEvent = new PointcutEvent(){ pointcut = AdsVideoEnum.mission_double_reward.ToString(), skipped = false, triggered = false };
                    UIManager.Instance.RateMe.Show();
                    OnRewardUsed(50);
                }
            });
        }

        /// <summary>
        /// Second half of the mission double: a completed ad adds another 50, so the save holds 100
        /// in total, and the HUD gets 100 at once because the plain path's OnRewardUsed(50) never
        /// ran. A skipped ad or no connection ends with OnRewardUsed(0), which adds nothing to the
        /// HUD counter.
        /// </summary>
        private void WatchAdToDoubleMissionReward()
        {
            UIManager.Instance.canBackButton = false;

            if (InternetConnectivityChecker.Instance.IsConnectedToInternet)
            {
                AdsManager.Instance.ShowRewardedAd((success) =>
                {
                    if (success)
                    {
                        //TRACK ANALYTICS - SEEN AD

                        if(pointcutEvent != null){
                            pointcutEvent.triggered = true;
                            pointcutEvent.skipped = false;
                            Services.GetService<AnalyticsService>().SendEvent(pointcutEvent);
                            pointcutEvent = null;
                        }

                        saveService.Save.AddGold(50);
                        saveService.SaveGame((successSave) =>
                        {
                            Kilogger.Debug("GAME SAVED AFTER DOUBLE MISSION REWARD :" + successSave);
                        }, true);

                        UIManager.Instance.WinReward.Show(SpinReward.g100, false, (doubleReward) =>
                        {
                            UIManager.Instance.RateMe.Show();
                            OnRewardUsed(100);
                        });
                    }
                    else
                    {
                        //TRACK ANALYTICS - SKIP AD

                        if(pointcutEvent != null){
                            pointcutEvent.triggered = true;
                            pointcutEvent.skipped = true;
                            Services.GetService<AnalyticsService>().SendEvent(pointcutEvent);
                            pointcutEvent = null;
                        }

                        //SPECIAL PENALTY BEHAVIOR
                        OnRewardUsed(0);
                    }
                }, AdsVideoEnum.mission_double_reward);
            }
            else
            {
                UIManager.Instance.Popup.DisplayPopup(DataManager.Instance.Translation["NO INTERNET"],
                    DataManager.Instance.Translation["OK"],
                    () =>
                {
                    //SPECIAL PENALTY BEHAVIOR
                    OnRewardUsed(0);
                });
            }
        }

        /// <summary>
        /// Claims the daily reward, locks the screen and opens the lucky spin; OnSpinRewardSet
        /// stores the base gold and OnLuckySpinComplete handles the popup and doubling.
        /// </summary>
        private void UseDailyReward()
        {
            UIManager.Instance.canBackButton = false;

            mainBigButton.gameObject.SetActive(false);
            secondaryBigButton.gameObject.SetActive(false);
            mainMissionBigButton.gameObject.SetActive(false);
            secondaryMissionBigButton.gameObject.SetActive(false);

            group.interactable = false;

            dailyReward.Use();
            saveService.Save.SetRewardSave(dailyReward.Save);
            UIManager.Instance.LuckySpin.Show(OnLuckySpinComplete, OnSpinRewardSet, false);
        }

        /// <summary>
        /// Shows the spin result, offering doubling only when its ad is available, in which case a
        /// pointcut is registered for the offer.
        /// </summary>
        private void OnLuckySpinComplete(SpinReward spinRward)
        {
            UIManager.Instance.canBackButton = false;

            bool canDoubleReward = AdsManager.Instance.IsAdAvailable(AdsVideoEnum.lucky_wheel_double_reward);
            if (canDoubleReward)
            {
                pointcutEvent = new PointcutEvent(){ pointcut = AdsVideoEnum.lucky_wheel_double_reward.ToString() };
            }

            UIManager.Instance.WinReward.Show(spinRward, canDoubleReward, (doubleReward) =>
            {
                NotificationsManager.Instance.Init();

                // A gatcha result pays no gold, since OnSpinRewardSet skips it, and opens a free
                // gatcha instead; the pointcut is dropped unsent and the screen is not rebuilt
                // here.
                if (spinRward == SpinReward.gatcha)
                {
                    //TRACK ANALYTICS - NO WIN
                    pointcutEvent = null; //PREVENT SENDING POINTCUT EVENT
                    Services.GetService<AnalyticsService>().SendEvent(new SpinEvent(){ doubled = false, goldWon = 0, rewardType = "Gatcha" });

                    ApplicationManager.Instance.OpenFreeGatcha();
                }
                else if (doubleReward)
                {
                    WatchAdToDoubleReward(spinRward);
                }
                else
                {
                    // Doubling declined: the offer is reported untriggered, the gold win logged,
                    // and the flags send the rebuild to the countdown.
                    if(pointcutEvent != null){
                        Services.GetService<AnalyticsService>().SendEvent(pointcutEvent);
                        pointcutEvent = null;
                    }

                    //TRACK ANALYTICS - GOLD WIN 
                    Services.GetService<AnalyticsService>().SendEvent(new SpinEvent(){ doubled = false, goldWon = (int)spinRward, rewardType = "Gold" });

                    parameters.dailyRewardConsumed = true;
                    parameters.dailyRewardAvailable = false;
                    OnRewardUsed((int)spinRward);
                    
                    UIManager.Instance.RateMe.Show();
                }
            });
        }

        /// <summary>
        /// Stores the base spin gold: the reward's integer value is added as gold and both game and
        /// global data are saved. Gatcha results add nothing.
        /// </summary>
        private void OnSpinRewardSet(SpinReward spinRward)
        {
            if (spinRward == SpinReward.gatcha)
                return;

            //ADD GOLD
            saveService.Save.AddGold((int)spinRward);

            //SAVE GAME
            saveService.SaveGame((success) =>
            {
                Kilogger.Debug("GAME SAVED AFTER REWARDED GOLD");
            }, true);

            saveService.SaveGlobal(() =>
            {
                Kilogger.Debug("GLOBAL DATA SAVED AFTER REWARDED GOLD");
            });
        }

        /// <summary>
        /// A completed ad adds the same amount again on top of the base already saved: a spin worth
        /// 30 ends with 60 in the save, a popup for 60 and 60 added to the HUD. Offline, the base
        /// amount is credited to the HUD after the popup.
        /// </summary>
        private void WatchAdToDoubleReward(SpinReward reward)
        {
            UIManager.Instance.canBackButton = false;

            if (InternetConnectivityChecker.Instance.IsConnectedToInternet)
            {
                AdsManager.Instance.ShowRewardedAd((success) =>
                {
                    if (success)
                    {
                        //TRACK ANALYTICS - SEEN AD 
                        Services.GetService<AnalyticsService>().SendEvent(new SpinEvent(){ doubled = true, goldWon = (int)reward * 2, rewardType = "Gold" });

                        if(pointcutEvent != null){
                            pointcutEvent.triggered = true;
                            pointcutEvent.skipped = false;
                            Services.GetService<AnalyticsService>().SendEvent(pointcutEvent);
                            pointcutEvent = null;
                        }

                        //ADD GOLD
                        saveService.Save.AddGold((int)reward);

                        //SAVE GAME
                        saveService.SaveGame((successSave) =>
                        {
                            Kilogger.Debug("GAME SAVED AFTER DOUBLE REWARD :" + successSave);
                        }, true);

                        // The doubled integer is cast back to SpinReward for the popup.
                        UIManager.Instance.WinReward.Show((SpinReward)((int)reward * 2), false, (doubleReward) =>
                        {
                            parameters.dailyRewardConsumed = true;
                            parameters.dailyRewardAvailable = false;
                            OnRewardUsed((int)reward * 2);
                             UIManager.Instance.RateMe.Show();
                        });
                    }
                    else
                    {
                        //TRACK ANALYTICS - SKIP AD 
                        Services.GetService<AnalyticsService>().SendEvent(new SpinEvent(){ doubled = false, goldWon = (int)reward, rewardType = "Gold" });

                        if(pointcutEvent != null){
                            pointcutEvent.triggered = true;
                            pointcutEvent.skipped = true;
                            Services.GetService<AnalyticsService>().SendEvent(pointcutEvent);
                            pointcutEvent = null;
                        }

                        //SPECIAL PENALTY BEHAVIOR
                        reward = SpinReward.error;
                        // The daily flags are still updated so the rebuild moves on to the
                        // countdown.
                        parameters.dailyRewardConsumed = true;
                        parameters.dailyRewardAvailable = false;
                        // Passes the integer value of SpinReward.error; the HUD is credited only
                        // if that value is positive.
                        OnRewardUsed((int)reward);
                    }
                }, AdsVideoEnum.lucky_wheel_double_reward);
            }
            else
            {
                UIManager.Instance.Popup.DisplayPopup(DataManager.Instance.Translation["NO INTERNET"],
                    DataManager.Instance.Translation["OK"],
                    () =>
                {
                 //TRACK ANALYTICS - SKIP AD
                    Services.GetService<AnalyticsService>().SendEvent(new SpinEvent(){ doubled = false, goldWon = (int)reward, rewardType = "Gold" });


                    // Offline: logged as an undoubled win and the base amount credited to the HUD.
                    parameters.dailyRewardConsumed = true;
                    parameters.dailyRewardAvailable = false;
                    OnRewardUsed((int)reward);
                });
            }
        }

        /// <summary>
        /// Common ending for reward flows: unlocks the group, stops timers, adds positive gold to
        /// the HUD counter, requests the short animation and rebuilds. The HUD update is skipped
        /// for zero or negative amounts and when the UI manager or game UI is missing.
        /// </summary>
        private void OnRewardUsed(int golds)
        {
            group.interactable = true;
            StopAllCoroutines();

            if (golds > 0 && UIManager.Instance && UIManager.Instance.GameUI)
            {
                UIManager.Instance.GameUI.AddGolds(golds);
            }
            
            if( parameters != null )
            {
                parameters.shortShow = true;
            }

            BuildScreen();
        }

        /// <summary>
        /// Earn-gold flow: a completed rewarded ad launches the lucky cards mini game, whose result
        /// is saved, shown and credited; every outcome sets goldAdWatched so the offer does not
        /// come back on this screen.
        /// </summary>
        private void WatchAdToEarnGold()
        {
            UIManager.Instance.canBackButton = false;
            group.interactable = false;
            mainBigButton.gameObject.SetActive(false);
            secondaryBigButton.gameObject.SetActive(false);
            mainMissionBigButton.gameObject.SetActive(false);
            secondaryMissionBigButton.gameObject.SetActive(false);

            if (InternetConnectivityChecker.Instance.IsConnectedToInternet)
            {
                AdsManager.Instance.ShowRewardedAd((success) =>
                {
                    if (success)
                    {
                        LuckyCardLauncher.LaunchMiniGame((SpinReward reward) =>
                        {
                            Services.GetService<AnalyticsService>().SendEvent(new CardsEvent(){ goldWon = (int)reward });

                            if(pointcutEvent != null){
                                pointcutEvent.triggered = true;
                                pointcutEvent.skipped = false;
                                Services.GetService<AnalyticsService>().SendEvent(pointcutEvent);
                                pointcutEvent = null;
                            }

                            // An error result from the card game gives the 20 gold that its popup
                            // shows.
                            if (reward != SpinReward.error)
                            {
                                //ADD GOLD
                                saveService.Save.AddGold((int)reward);

                                //SAVE GAME
                                saveService.SaveGame((saveSuccess) =>
                                {
                                    Kilogger.Debug("SAVE GAME AFTER AD WATCH : " + saveSuccess);
                                }, true);

                                //DELAY THE CLOSING OF THE CARDS MINIGAME A BIT
                                StartCoroutine(DelayCall(() => { LuckyCardLauncher.UnloadMiniGame(); }, 0.3f));

                                UIManager.Instance.WinReward.Show(reward, false, (doubleReward) =>
                                {
                                    parameters.goldAdWatched = true;
                                    OnRewardUsed((int)reward);
                                });
                            }
                            else
                            {
                                saveService.Save.AddGold((int)SpinReward.g20);
                                saveService.SaveGame((saveSuccess) =>
                                {
                                    Kilogger.Debug("SAVE GAME AFTER AD WATCH : " + saveSuccess);
                                }, true);

                                UIManager.Instance.WinReward.Show(SpinReward.g20, false, (doubleReward) =>
                                {
                                    parameters.goldAdWatched = true;
                                    OnRewardUsed((int)SpinReward.g20);
                                });
                            }

                            
                        });
                    }
                    else
                    {
                        if(pointcutEvent != null){
                            pointcutEvent.triggered = true;
                            pointcutEvent.skipped = true;
                            Services.GetService<AnalyticsService>().SendEvent(pointcutEvent);
                            pointcutEvent = null;
                        }

                        // A skipped ad still counts as watched for the layout choice.
                        parameters.goldAdWatched = true;
                        //SPECIAL PENALTY BEHAVIOR
                        OnRewardUsed(0);
                    }
                }, AdsVideoEnum.endgame_earn_gold);
            }
            else
            {
                UIManager.Instance.Popup.DisplayPopup(DataManager.Instance.Translation["NO INTERNET"],
                    DataManager.Instance.Translation["OK"],
                    () =>
                {
                    parameters.goldAdWatched = true;
                    //SPECIAL PENALTY BEHAVIOR
                    OnRewardUsed(0);
                });
            }
        }

        /// <summary>
        /// Grants, applies and saves the next mission, then swaps the availability flag for the
        /// unlocked one so BuildScreen knows a mission was just granted.
        /// </summary>
        private void UnlockMission()
        {
            MissionsAndAchievementsManager.Instance.NewMission();
            MissionsAndAchievementsManager.Instance.ApplyChanges();
            saveService.SaveGame((successSave) =>
            {
                Kilogger.Debug("GAME SAVED AFTER NEW MISSION :" + successSave);
            }, false);

            parameters.newMissionAvailable = false;
            parameters.newMissionUnlocked = true;
        }

        /// <summary>
        /// Runs an action after a delay in real time, unaffected by Time.timeScale, unlike the
        /// scaled waits elsewhere.
        /// </summary>
        private IEnumerator DelayCall(Action a, float time)
        {
            yield return new WaitForSecondsRealtime(time);
            a();
        }
    }
}
