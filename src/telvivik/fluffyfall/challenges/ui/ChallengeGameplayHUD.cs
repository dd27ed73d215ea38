/*
 * Drives the in-game HUD for a challenge run: it offers the start button, counts the objective
 * down during play, and shows the won or failed end panels. Prepare binds a Challenge and resets
 * texts and panels, and it has to run before the other calls. ShowChallengeButton shows one of
 * three button variants. A DOTween countdown declines on its own when it empties, and the result
 * goes out through OnChallengeAccepted. The field startChallengePointcut is shared between the ad
 * click and that countdown, so each showing reports one analytics event. The end panels grant gold
 * or a skin, offer doubling or a retry by rewarded ad, and then hand control back to UIManager.
 */
using DG.Tweening;
using quarefen.core;
using quarefen.core.remote;
using quarefen.services.analytics;
using telvivik.fluffyfall.ads;
using telvivik.fluffyfall.analytics;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.game;
using telvivik.fluffyfall.luckyspin;
using telvivik.fluffyfall.services;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;
using telvivik.fluffyfall.ui;
using System;
using UnityEngine;
using UnityEngine.UI;
using Attribute = telvivik.fluffyfall.skins.Attribute;

namespace telvivik.fluffyfall.challenges.ui
{
    public class ChallengeGameplayHUD : ModelBehaviour<Challenge>
    {
        /// <summary>
        /// Animator parameter ids are hashed once, so the objective panel and the button effect are
        /// driven by int instead of by string on each call.
        /// </summary>
        static int OBJECTIVE_PANEL_DISPLAY = Animator.StringToHash("CHALLENGE_DISPLAY");
        static int OBJECTIVE_PANEL_SCORE_ONLY = Animator.StringToHash("CHALLENGE_SHOW_SCORE_ONLY");
        static int CHALLENGE_BUTTON_CLICKED = Animator.StringToHash("CHALLENGE_BUTTON_CLICKED");

        /// <summary>
        /// Groups one start-button variant's panel, click target, texts and countdown ring. The
        /// three serialized variants share this layout. Only the free variant gets its reward text
        /// in ShowChallengeButton's first branch, and only the wait variant in its last.
        /// </summary>
        [Serializable]
        public class ChallengeButton
        {
            public GameObject panel;
            public Button button;
            public Text title;
            public Text subtitle;
            public Text reward;
            public Image time;

            /// <summary>
            /// Returns the variant to a hidden, clean state. It clears click listeners left from an
            /// earlier showing (the button may be unassigned, hence the check), sets the shared
            /// title and the challenge name, hides the panel and undoes any scale change.
            /// </summary>
            public void Init(Challenge challenge)
            {
                if(button)
                    button.onClick.RemoveAllListeners();
                title.text = DataManager.Instance.Translation["DAILY CHALLENGE"];
                subtitle.text = challenge.Config.name;
                panel.SetActive(false);
                panel.transform.localScale = Vector3.one;
            }
        }

        [Header("ChallengeButton")]
        [SerializeField] GameObject challengeButtonParent;
        [SerializeField] Animator buttonEffect;
        [SerializeField] Transform challengeButtonOutPos;

        [Header("Challenge Buttons")]
        [SerializeField] ChallengeButton challengeButton;
        [SerializeField] ChallengeButton challengeButtonAds;
        [SerializeField] ChallengeButton challengeButtonNoAds;
        private float challengeTimer;
        /// <summary>
        /// Seconds the countdown ring takes to empty. The white-to-red colour change runs over
        /// challengeTime - 2, so with the default 5 it turns red over 3 seconds, and a value of 2
        /// or less leaves the colour tween no time.
        /// </summary>
        [SerializeField] float challengeTime = 5;
        /// <summary>
        /// Resting on-screen position, captured in Awake from the free button and used as the
        /// slide-in target for all three variants.
        /// </summary>
        private Vector3 challengeButtonInPos;

        [Header("End Panel")]
        [SerializeField] GameObject endPanelFailed;
        [SerializeField] Button retryButton;
        [SerializeField] GameObject endPanelWon;

        [SerializeField] Image retryTimeImage;
        [SerializeField] Button retryButtonNoAd;
        [SerializeField] Image retryTimeImageNoAd;

        [Header("Objective Panel")]
        [SerializeField] GameObject objectivePanel;
        [SerializeField] Text objectiveChallengeName;
        [SerializeField] Text objectiveChallengeDescription;
        [SerializeField] Text objectiveChallengeScore;
        [SerializeField] Animator objectiveAnimator;
        /// <summary>
        /// Wait in seconds before ObjectivePanelShowScoreOnly switches the panel to its score-only
        /// state.
        /// </summary>
        [SerializeField, Range(0, 5)] float objectivePanelOutDelay;
        /// <summary>
        /// Analytics event for an ad-funded start, created only in the ad branch of
        /// ShowChallengeButton. It is sent and cleared either by the ad result or by the countdown
        /// running out, whichever comes first.
        /// </summary>
        PointcutEvent startChallengePointcut;
        /// <summary>
        /// Last whole score acted on, so OnScoreUpdated only reacts when the integer part of the
        /// score rises.
        /// </summary>
        int lastPoint;

        /// <summary>
        /// Set by ShowChallengeButton. It receives true when the player starts the challenge, and
        /// false when they decline, the countdown expires or the ad is not finished.
        /// </summary>
        public Action<bool> OnChallengeAccepted;

        private void Awake()
        {
            challengeButtonInPos = challengeButton.panel.transform.position;
        }

        /// <summary>
        /// Binds the challenge and must run before the button or end panels are used. Resetting
        /// lastPoint keeps a previous run's score from suppressing updates; the objective text
        /// starts at the full objective, and the objective and end panels start hidden.
        /// </summary>
        public void Prepare(Challenge challenge)
        {
            Model = challenge;

            lastPoint = 0;

            objectiveChallengeName.text = Model.Config.name + " CHALLENGE";
            objectiveChallengeDescription.text = DataManager.Instance.Translation[Model.Config.descritpionKey];
            objectiveChallengeScore.text = Model.Objective.ToString();

            objectivePanel.gameObject.SetActive(false);

            endPanelFailed.gameObject.SetActive(false);
            endPanelWon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Subscribes OnScoreUpdated to the bound challenge. OnUnwireModel removes the same
        /// handler, and the two must stay paired so score updates are not delivered twice.
        /// </summary>
        protected override void OnWireModel()
        {
            Model.OnScoreUpdated += OnScoreUpdated;
        }

        protected override void OnUnwireModel()
        {
            Model.OnScoreUpdated -= OnScoreUpdated;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Resets all three variants, then shows just one, in this order. First comes the free
        /// button, if lives remain or an owned skin grants free retries. Next is the ad button, if
        /// a challenge_retry ad is ready. Otherwise a notice shows TimeToNextTry. The first two add
        /// a button show to the current ChallengeEvent when one exists.
        /// </summary>
        public void ShowChallengeButton(Action<bool> challengeAccepted)
        {
            OnChallengeAccepted = challengeAccepted;

            challengeButton.Init(Model);
            challengeButtonAds.Init(Model);
            challengeButtonNoAds.Init(Model);

            challengeButtonParent.SetActive(true);
            SaveService saveService = Services.GetService<SaveService>();
            bool free = saveService.Save.HasSkinAttribute(Attribute.retryChallengeForFree);
            if (Model.RemainingLifes > 0 || free)
            {
                ChallengeEvent challengeEvent = Services.GetService<ChallengeService>().ChallengeEvent;

                if(challengeEvent != null)
                    challengeEvent.buttonShows++;

                if (Model.Config.rewardAFluffy)
                {
                    // Same test as in DisplayReward, and it equals not (owned and shiny): the skin
                    // is offered unless it is already owned and shiny, and only then is the gold
                    // text shown. This keeps the promised reward equal to the one granted.
                    if(!Model.RewardedSkin.IsOwned || Model.RewardedSkin.IsOwned && !Model.RewardedSkin.IsShiny)
                        challengeButton.reward.text = DataManager.Instance.Translation.GetTranslation("CHALLENGE WIN FLUFFY", Model.RewardedSkin.name);
                    else
                        challengeButton.reward.text = DataManager.Instance.Translation.GetTranslation("CHALLENGE WIN GOLD", ((int)Model.Config.goldReward).ToString());
                }
                else
                {
                    challengeButton.reward.text = DataManager.Instance.Translation.GetTranslation("CHALLENGE WIN GOLD", ((int)Model.Config.goldReward).ToString());
                }

                challengeButton.panel.SetActive(true);

                AnimateButton(challengeButton);
                // Listeners are cleared first so a double tap cannot accept twice.
                // AnimateChallengeButtonClicked then kills the tweens on the countdown image,
                // which stops its OnComplete from also declining.
                challengeButton.button.onClick.AddListener(() =>
                {
                    challengeButton.button.onClick.RemoveAllListeners();
                    OnChallengeAccepted?.Invoke(true);

                    AnimateChallengeButtonClicked(challengeButton);
                });
            }
            else if (AdsManager.Instance.IsAdAvailable(AdsVideoEnum.challenge_retry))
            {
                // Created here so the countdown in AnimateButton can report an unused offer if the
                // player never taps.
                startChallengePointcut = new PointcutEvent { pointcut = AdsVideoEnum.challenge_retry.ToString() };
                ChallengeEvent challengeEvent = Services.GetService<ChallengeService>().ChallengeEvent;

                if (challengeEvent != null)
                    challengeEvent.buttonShows++;

                challengeButtonAds.panel.SetActive(true);

                AnimateButton(challengeButtonAds);
                challengeButtonAds.button.onClick.AddListener(() =>
                {
                    // Listeners are removed at once so the rewarded ad can only be requested once
                    // per showing, and the countdown is killed so it cannot decline again.
                    challengeButtonAds.button.onClick.RemoveAllListeners();
                    challengeButtonAds.time.DOKill();

                    // The game is paused while the ad plays, and the ad callback resumes it
                    // whatever the result.
                    GameManager.Instance.Pause();
                    startChallengePointcut.triggered = true;
                    AdsManager.Instance.ShowRewardedAd((bool completed) =>
                    {
                        GameManager.Instance.UnPause();
                        if (completed)
                        {
                            if (challengeEvent != null)
                                challengeEvent.adsCount++;

                            ChallengesRemoteData remoteData = RemoteModels.GetRemoteModel<ChallengesRemoteData>();
                            // A finished ad refills the lives from remote config, so a later
                            // showing with lives left takes the free branch.
                            Model.RemainingLifes = remoteData.ChallengeNumberOfLifes;

                            startChallengePointcut.skipped = false;
                            Services.GetService<AnalyticsService>().SendEvent(startChallengePointcut);
                            startChallengePointcut = null;

                            OnChallengeAccepted?.Invoke(true);
                            AnimateChallengeButtonClicked(challengeButtonAds);
                        }
                        else
                        {
                            startChallengePointcut.skipped = true;
                            Services.GetService<AnalyticsService>().SendEvent(startChallengePointcut);
                            startChallengePointcut = null;
                            OnChallengeAccepted?.Invoke(false);
                        }
                    }, AdsVideoEnum.challenge_retry);
                    
                });
            }
            else
            {
                // No lives, no free-retry skin and no ad. This variant only shows when the next
                // try opens, gets no click handler, and its countdown later declines through
                // OnChallengeAccepted(false).
                challengeButtonNoAds.reward.text = DataManager.Instance.Translation.GetTranslation("CHALLENGE NEXT TRY", Model.TimeToNextTry.ToString());
                challengeButtonNoAds.panel.SetActive(true);
                AnimateButton(challengeButtonNoAds);
            }
        }

        /// <summary>
        /// Starts a variant's countdown and slides it in over 0.3 s. Killing the image's tweens
        /// first restarts a ring that is already running. When the fill ends after challengeTime
        /// seconds, the button is hidden, any pending ad offer is sent as neither triggered nor
        /// skipped, and the challenge is declined.
        /// </summary>
        public void AnimateButton(ChallengeButton cb)
        {
            cb.time.DOKill();
            cb.time.fillAmount = 1;
            cb.time.color = Color.white;
            cb.time.DOColor(Color.red, challengeTime - 2).SetEase(Ease.InCubic).Play();
            cb.time.DOFillAmount(0, challengeTime).OnComplete(() => {
                HideChallengeButtonAnim(cb);
                if (startChallengePointcut != null)
                {
                    startChallengePointcut.skipped = false;
                    startChallengePointcut.triggered = false;
                    Services.GetService<AnalyticsService>().SendEvent(startChallengePointcut);
                    startChallengePointcut = null;
                }

                OnChallengeAccepted?.Invoke(false);
            }).Play();
            cb.panel.transform.DOMove(challengeButtonInPos, .3f).SetEase(Ease.OutBack);
        }

        /// <summary>
        /// Clears the click listeners so a leaving button cannot fire, slides the panel to the out
        /// position over 0.2 s, and deactivates it when the move ends.
        /// </summary>
        private void HideChallengeButtonAnim(ChallengeButton cb)
        {
            if(cb.button)
                cb.button.onClick.RemoveAllListeners();
            cb.panel.transform.DOMove(challengeButtonOutPos.transform.position, .2f).SetEase(Ease.InBack).OnComplete(()=>
            {
                cb.panel.gameObject.SetActive(false);
            });
        }

        public void HideChallengesButtonAnim()
        {
            HideChallengeButtonAnim(challengeButton);
            HideChallengeButtonAnim(challengeButtonAds);
            HideChallengeButtonAnim(challengeButtonNoAds);
        }

        /// <summary>
        /// Plays the accepted animation. After 0.1 s the effect trigger fires; 0.5 s later the
        /// panel moves out over 0.2 s. After another 0.2 s (about 1.0 s in all) the objective panel
        /// appears and the button is cleared and deactivated. The countdown is killed first so it
        /// cannot decline a challenge that was just accepted.
        /// </summary>
        public void AnimateChallengeButtonClicked(ChallengeButton cb)
        {
            cb.time.DOKill();

            DG.Tweening.Sequence seq = DOTween.Sequence();
            seq.AppendInterval(.1f);
            seq.AppendCallback(() =>
            {
                buttonEffect.SetTrigger(CHALLENGE_BUTTON_CLICKED);
            });
            seq.AppendInterval(.5f);
            seq.Append(cb.panel.transform.DOMove(challengeButtonOutPos.transform.position, .2f).SetEase(Ease.InBack));
            seq.AppendInterval(.2f);
            seq.AppendCallback(() =>
            {
                ShowObjectivePanel();
                HideChallengeButtonAnim(cb);
            });
            seq.Play();
        }

        /// <summary>
        /// Resetting the score-only trigger first keeps a trigger left over from an earlier run
        /// from switching the panel to score-only as soon as it is displayed.
        /// </summary>
        public void ShowObjectivePanel()
        {
            objectivePanel.gameObject.SetActive(true);

            objectiveAnimator.ResetTrigger(OBJECTIVE_PANEL_SCORE_ONLY);
            objectiveAnimator.SetBool(OBJECTIVE_PANEL_DISPLAY, true);
        }

        /// <summary>
        /// Fires the score-only trigger after objectivePanelOutDelay seconds (range 0 to 5).
        /// </summary>
        public void ObjectivePanelShowScoreOnly()
        {
            this.DelayInvoke(() =>
            {
                objectiveAnimator.SetTrigger(OBJECTIVE_PANEL_SCORE_ONLY);
            }, objectivePanelOutDelay);
        }

        /// <summary>
        /// Stops every coroutine on this component, including a pending score-only trigger if its
        /// delay runs as one, before the display flag is cleared.
        /// </summary>
        public void HideObjectivePanel()
        {
            StopAllCoroutines();
            objectiveAnimator.SetBool(OBJECTIVE_PANEL_DISPLAY, false);
        }

        /// <summary>
        /// Counts the objective down by whole points. A score of 3.7 becomes 3; if that beats
        /// lastPoint, the counter shrinks briefly (a punch of -0.1 over 0.2 s). 0.05 s later it
        /// shows CurrentObjective - 3, for example 10 - 3 = 7, clamped at 0 so an overshoot shows
        /// 0. An equal or lower score changes nothing.
        /// </summary>
        public void OnScoreUpdated(float score)
        {
            int points = (int) score;
            if (points > lastPoint)
            {
                lastPoint = points;
                // Killing the parent's running tweens first stops rapid punches from stacking and
                // leaving the scale off.
                objectiveChallengeScore.transform.parent.DOKill();
                objectiveChallengeScore.transform.parent.DOPunchScale(Vector3.one * -0.1f, .2f, 1, 1);
                this.DelayInvoke(() =>
                {
                    objectiveChallengeScore.text = Mathf.Clamp(Model.CurrentObjective - points, 0, Model.CurrentObjective).ToString();
                }, 0.05f);
            }
        }

        /// <summary>
        /// Counts the win on the current ChallengeEvent. Only when this is the service's first
        /// challenge is that event sent and cleared; after that, counters on a null event are
        /// skipped.
        /// </summary>
        public void ShowChallengeEndWon()
        {
            ChallengeService challengeService = Services.GetService<ChallengeService>();
            if (challengeService.ChallengeEvent != null)
                challengeService.ChallengeEvent.successCount++;

            if(Model.Id == challengeService.challenges.firstChallenge.Id && challengeService.ChallengeEvent != null)
            {
                Services.GetService<AnalyticsService>().SendEvent(challengeService.ChallengeEvent);
                challengeService.ChallengeEvent = null;
            }

            endPanelWon.gameObject.SetActive(true);
            UIManager.Instance.GameUI.HidePauseButton();
            DisplayReward();
        }

        /// <summary>
        /// Waits 1.75 s, then grants one reward path: either the challenge skin, shown on the
        /// turnaround screen, or the gold reward with an optional ad to double it. Both paths set
        /// Model.Save.completed and save the game before showing any screen.
        /// </summary>
        void DisplayReward()
        {
            SaveService saveService = Services.GetService<SaveService>();
            this.DelayInvoke(() =>
            {
                if (Model.Config.rewardAFluffy)
                {
                    if(!Model.RewardedSkin.IsOwned || Model.RewardedSkin.IsOwned && !Model.RewardedSkin.IsShiny)
                    {
                        Model.Save.completed = true;
                        saveService.Save.AddSkin(Model.RewardedSkin, Model.RewardedSkin.IsOwned, false);
                        saveService.SaveGame((bool success) =>
                        {
                            Kilogger.Debug("GAME SAVED AFTER REWARDED SHINY");
                        });

                        // The HUD is hidden and the game camera turned off while the turnaround
                        // screen shows the skin. The prepared callback turns the water effect and
                        // camera back on and opens the end-game UI.
                        Hide();
                        GameManager.Instance.GameCamera.enabled = false;
                        UIManager.Instance.TurnaroundScreen.PrepareIAPUI(() =>
                        {
                            UIManager.Instance.GameUI.WaterEffect.Show();
                            GameManager.Instance.GameCamera.enabled = true;
                            UIManager.Instance.ShowEndGameUI();
                        });
                        UIManager.Instance.GameUI.WaterEffect.Hide();
                        UIManager.Instance.TurnaroundScreen.Show(Model.RewardedSkin, false, true);
                        return;
                    }
                }

                Model.Save.completed = true;
                saveService.Save.AddGold((int)Model.Config.goldReward);
                saveService.SaveGame((bool success) =>
                {
                    Kilogger.Debug("GAME SAVED AFTER REWARDED GOLD");
                });

                // Stays null when no double-reward ad is ready at this moment; availability is
                // checked again for the WinReward offer.
                PointcutEvent doubleRewardEvent = null;
                if (AdsManager.Instance.IsAdAvailable(AdsVideoEnum.double_challenge_reward))
                {
                    doubleRewardEvent = new PointcutEvent { pointcut = AdsVideoEnum.double_challenge_reward.ToString(), triggered = false, skipped = false };
                }

                // Worked with goldReward 50: the save already holds +50. If the ad is finished,
                // the save gets another 50, the screen shows 100 and the HUD counter adds 100. If
                // the ad is skipped, the HUD adds only 50; if doubling is declined, it adds 50
                // too. The analytics event is sent in each branch.
                UIManager.Instance.WinReward.Show(Model.Config.goldReward, AdsManager.Instance.IsAdAvailable(AdsVideoEnum.double_challenge_reward), (bool doubled) =>
                {
                    if (doubled)
                    {
                        doubleRewardEvent.triggered = true;
                        AdsManager.Instance.ShowRewardedAd((bool completed) =>
                        {
                            if (completed)
                            {
                                doubleRewardEvent.triggered = true;
                                saveService.Save.AddGold((int)Model.Config.goldReward);
                                saveService.SaveGame((bool success) =>
                                {
                                    Kilogger.Debug("GAME SAVED AFTER REWARDED GOLD");
                                });

                                // The doubled amount is cast to SpinReward for display. Passing
                                // false means doubling is not offered a second time.
                                UIManager.Instance.WinReward.Show((SpinReward)((int)Model.Config.goldReward * 2), false, (bool doubledAgain) =>
                                {
                                    UIManager.Instance.GameUI.AddGolds((int)Model.Config.goldReward * 2);

                                    Hide();
                                    UIManager.Instance.ShowEndGameUI();
                                });
                            }
                            else
                            {
                                doubleRewardEvent.skipped = true;
                                UIManager.Instance.GameUI.AddGolds((int)Model.Config.goldReward);
                                Hide();
                                UIManager.Instance.ShowEndGameUI();
                            }
                            Services.GetService<AnalyticsService>().SendEvent(doubleRewardEvent);
                        }, AdsVideoEnum.double_challenge_reward);
                    }
                    else
                    {
                        Services.GetService<AnalyticsService>().SendEvent(doubleRewardEvent);
                        UIManager.Instance.GameUI.AddGolds((int)Model.Config.goldReward);
                        Hide();
                        UIManager.Instance.ShowEndGameUI();
                    }
                });
            }, 1.75f);
        }

        /// <summary>
        /// Shows the failed panel with a retry choice picked in the same order as
        /// ShowChallengeButton, and answers through callback. It gives true once a retry is taken,
        /// and false when the 5 s countdown ends or the ad is not finished. With no lives, no
        /// free-retry skin and no ad, the panel closes after 2.25 s and answers false.
        /// </summary>
        public void ShowChallengeEndFailed(Action<bool> callback)
        {
            endPanelFailed.gameObject.SetActive(true);
            retryButton.gameObject.SetActive(false);
            retryButtonNoAd.gameObject.SetActive(false);

            UIManager.Instance.GameUI.HidePauseButton();

            ChallengeEvent challengeEvent = Services.GetService<ChallengeService>().ChallengeEvent;
            SaveService saveService = Services.GetService<SaveService>();
            bool free = saveService.Save.HasSkinAttribute(Attribute.retryChallengeForFree);
            if (Model.RemainingLifes > 0 || free)
            {
                if (challengeEvent != null)
                    challengeEvent.buttonShows = challengeEvent.buttonShows + 1;
                retryButtonNoAd.gameObject.SetActive(true);
                retryButtonNoAd.onClick.RemoveAllListeners();
                retryButtonNoAd.onClick.AddListener(() =>
                {
                    endPanelFailed.gameObject.SetActive(false);
                    // Coroutines on this component are stopped so the 5 s timeout, if it runs as
                    // one, cannot answer false after the retry.
                    StopAllCoroutines();
                    callback?.Invoke(true);
                });

                retryTimeImageNoAd.DOKill();
                retryTimeImageNoAd.fillAmount = 1;
                retryTimeImageNoAd.color = Color.white;
                // The ring empties over 5 s, matching the timeout below, while the colour reaches
                // red at half that time.
                retryTimeImageNoAd.DOFillAmount(0, 5);
                retryTimeImageNoAd.DOColor(Color.red, 2.5f).SetEase(Ease.InCubic);
                this.DelayInvoke(() =>
                {
                    endPanelFailed.gameObject.SetActive(false);
                    callback?.Invoke(false);
                }, 5);
            }
            else if(AdsManager.Instance.IsAdAvailable(AdsVideoEnum.challenge_retry))
            {
                PointcutEvent pointcutEvent = new PointcutEvent { pointcut = AdsVideoEnum.challenge_retry.ToString(), skipped = false, triggered = false};
                
                if(challengeEvent != null)
                    challengeEvent.buttonShows = challengeEvent.buttonShows + 1;

                retryButton.gameObject.SetActive(true);

                retryButton.onClick.RemoveAllListeners();
                retryButton.onClick.AddListener(() =>
                {
                    endPanelFailed.gameObject.SetActive(false);
                    StopAllCoroutines();
                    // triggered records that the ad was requested; skipped is set only when the ad
                    // is not finished.
                    pointcutEvent.triggered = true;
                    AdsManager.Instance.ShowRewardedAd((bool completed) =>
                    {
                        if (completed)
                        {
                            if(challengeEvent != null)
                                challengeEvent.adsCount++;

                            ChallengesRemoteData remoteData = RemoteModels.GetRemoteModel<ChallengesRemoteData>();
                            // Refills lives from remote config, as the ad branch of
                            // ShowChallengeButton does.
                            Model.RemainingLifes = remoteData.ChallengeNumberOfLifes;
                        }
                        else
                        {
                            pointcutEvent.skipped = true;
                        }

                        Services.GetService<AnalyticsService>().SendEvent(pointcutEvent);
                        callback?.Invoke(completed);
                    }, AdsVideoEnum.challenge_retry);
                });

                retryTimeImage.DOKill();
                retryTimeImage.fillAmount = 1;
                retryTimeImage.color = Color.white;
                retryTimeImage.DOFillAmount(0, 5);
                retryTimeImage.DOColor(Color.red, 2.5f).SetEase(Ease.InCubic);
                this.DelayInvoke(() =>
                {
                    // On timeout the retry offer is reported as untriggered before the panel
                    // closes.
                    Services.GetService<AnalyticsService>().SendEvent(pointcutEvent);

                    endPanelFailed.gameObject.SetActive(false);
                    callback?.Invoke(false);
                    
                }, 5);
            }
            else
            {
                retryButton.gameObject.SetActive(false);
                // With nothing to offer, the panel closes after 2.25 s, sooner than the 5 s
                // countdown of the other branches.
                this.DelayInvoke(() =>
                {
                    endPanelFailed.gameObject.SetActive(false);
                    callback?.Invoke(false);
                }, 2.25f);
            }
        }
    }
}
