/*
 * Runs the gatcha screen around GatchaManager. Init clears every button, then sets up a paid round
 * (gated on GATCHA_COST, otherwise offering a gold ad or a shortfall notice), a first-run round or
 * a free round, and wires the result screen's callbacks. A coroutine started once turns the held
 * lever into water and glass levels and fires the machine's full-glass trigger. The public
 * GlassFull then shows the glass button, whose tap makes the draw and opens the result screen. Its
 * callbacks reset, retry as a free round excluding the prize, open the gallery or start play,
 * sending the analytics built across both rounds.
 */
using quarefen.services.analytics;
using telvivik.fluffyfall.ads;
using telvivik.fluffyfall.analytics;
using telvivik.fluffyfall.luckcards;
using telvivik.fluffyfall.luckyspin;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.ui;
using telvivik.fluffyfall.rainbowday;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using quarefen.tools.networking;
using quarefen.talvetia.commons;
using telvivik.fluffyfall.data;
using quarefen.core;
using telvivik.fluffyfall.skins;

namespace telvivik.fluffyfall.gatcha
{

    public class GatchaMenuManager : MonoBehaviour
    {
        private static string isIn = "isIN";

        [Header("Panels")]
        [SerializeField]
        private Animator menuAnimator;
        [SerializeField]
        private GalleryControlPanel controlPanel;
        [SerializeField]
        private GatchaManager gatchaManager;

        SaveService saveService;

        /// <summary>
        /// Lets Escape press the back button; it is cleared while the result screen is up and set
        /// again by Init and ResetGatcha.
        /// </summary>
        bool canBackButton;
        /// <summary>
        /// The event survives Init while non-null, so a retry adds its draw to the same event.
        /// ResetGatcha and UseSkinAndPlay send and clear it, and the next Init builds a new one
        /// whose isFree comes from that call.
        /// </summary>
        GatchaEvent gatchaEvent = null;
        /// <summary>
        /// Created when the gold-ad offer is shown. The ad callback sends it with its outcome and
        /// clears it, while leaving the screen any other way sends it as it stands.
        /// </summary>
        PointcutEvent goldPointcutEvent = null;

        Skin previouslyWonSkin;

        [Header("Gold")]
        [SerializeField]
        private Text gold;

        [Header("Gatcha Buttons")]
        [SerializeField]
        private LongPressEventTrigger pushButton;
        [SerializeField]
        private Button noGoldGatchaButton;
        [SerializeField]
        private Button earnGoldGatchaButton;
        [SerializeField]
        private LongPressEventTrigger rainbowPushButton;
        [SerializeField]
        private LongPressEventTrigger freePushButton;
        [SerializeField]
        private LongPressEventTrigger freeRainbowPushButton;

        [Header("Other Buttons")]
        [SerializeField]
        private Button backToMenuButton;
        [SerializeField]
        private Button glassButton;

        [Header("Animation")]
        [SerializeField, Range(0, 5)]
        private float completeTime = 2;
        /// <summary>
        /// Delay per one-gold step of the count-down; with a cost of 100 there are 101 waits, about
        /// 10.1 s at 0.1.
        /// </summary>
        [SerializeField, Range(0, 1)]
        private float goldRemovalAnimationSpeed = 0.1f;
        /// <summary>
        /// Set by the press handlers and read by the coroutine; time is the lever's 0..1 progress
        /// fed through leverAnimationCurve.
        /// </summary>
        bool isPushed;
        float time = 0;
        [SerializeField]
        private AnimationCurve leverAnimationCurve;
        Coroutine GatchaCoroutine;
        /// <summary>
        /// Keeps the full-glass trigger to a single firing per round; Init clears it.
        /// </summary>
        bool isPerformingGatchaAnim = false;
        bool freeGatcha = false;
        bool canRetry = false;
        Skin wonSkin;

        Coroutine updateCoroutine;
        Coroutine removeGoldCoroutine;
        /// <summary>
        /// True while a rewarded ad is pending, so GoToMenu ignores the back button.
        /// </summary>
        bool AdButtonClicked = false;

        void Awake()
        {
        }

        /// <summary>
        /// Resets the screen for a round and runs again after a reset, a retry and the gold ad.
        /// Every button is hidden and its runtime listeners removed, and the panel handlers are
        /// unsubscribed before the chosen mode adds them back, so repeated calls leave at most one
        /// subscription.
        /// </summary>
        public void Init(bool freeGatcha = false, bool canRetry = true, bool FTUE = false, Skin previousSkin = null)
        {
            saveService = Services.GetService<SaveService>();

            if (gatchaEvent == null)
            {
                gatchaEvent = new GatchaEvent();
                gatchaEvent.isFree = freeGatcha;
            }

            previouslyWonSkin = previousSkin;

            isPerformingGatchaAnim = false;
            this.freeGatcha = freeGatcha;
            // A count-down still running would write over the gold shown below.
            if (removeGoldCoroutine != null) StopCoroutine(removeGoldCoroutine);
            this.canRetry = canRetry;

            controlPanel.OnTouch -= PushGatcha;
            controlPanel.OnEndTouch -= ReleaseGatcha;

            //UI
            backToMenuButton.gameObject.SetActive(false);
            backToMenuButton.onClick.RemoveAllListeners();

            noGoldGatchaButton.gameObject.SetActive(false);

            rainbowPushButton.gameObject.SetActive(false);
            rainbowPushButton.onPressStarted.RemoveAllListeners();
            rainbowPushButton.onPressStopped.RemoveAllListeners();

            freeRainbowPushButton.gameObject.SetActive(false);
            freeRainbowPushButton.onPressStarted.RemoveAllListeners();
            freeRainbowPushButton.onPressStopped.RemoveAllListeners();

            pushButton.gameObject.SetActive(false);
            pushButton.onPressStarted.RemoveAllListeners();
            pushButton.onPressStopped.RemoveAllListeners();

            freePushButton.gameObject.SetActive(false);
            freePushButton.onPressStarted.RemoveAllListeners();
            freePushButton.onPressStopped.RemoveAllListeners();

            earnGoldGatchaButton.gameObject.SetActive(false);
            earnGoldGatchaButton.onClick.RemoveAllListeners();

            glassButton.gameObject.SetActive(false);

            // Free takes precedence over FTUE, and a retry calls Init(true, false, false, skin),
            // so it always takes the free path.
            if (freeGatcha) InitFreeGatcha();
            else if (FTUE) InitFTUEGatcha();
            else InitPayGatcha();

            // The price sprite follows freeGatcha only, so a first-run round shows the paid
            // sprite.
            gatchaManager.Init(freeGatcha);

            // The fill coroutine is started once and keeps running across later Inits.
            if (updateCoroutine == null) updateCoroutine = StartCoroutine(UpdateCoroutine());
            canBackButton = true;
        }

        private void InitPayGatcha()
        {
            gold.gameObject.SetActive(true);
            gold.text = saveService.Save.Gold + " G";
            menuAnimator.SetBool(isIn, true);

            // When CanSpend refuses, for example with 60 gold against a cost of 100, the shortfall
            // text gets 40. The ad button is shown if an ad is available, otherwise the no-gold
            // button.
            if (!saveService.Save.CanSpend(GatchaManager.GATCHA_COST))
            {
                if (AdsManager.Instance.IsAdAvailable(AdsVideoEnum.mainmenu_gold_to_gatcha))
                {
                    goldPointcutEvent = new PointcutEvent()
                    {
                        pointcut = AdsVideoEnum.mainmenu_gold_to_gatcha.ToString(),
                    };

                    earnGoldGatchaButton.gameObject.SetActive(true);
                    earnGoldGatchaButton.onClick.AddListener(EarnGoldAd);

                    int newcost = GatchaManager.GATCHA_COST - saveService.Save.Gold;
                    Text buttonText = earnGoldGatchaButton.GetComponentInChildren<Text>();
                    buttonText.text = DataManager.Instance.Translation.GetTranslation("X GOLD REMAINING", newcost.ToString());
                }
                else
                {
                    noGoldGatchaButton.gameObject.SetActive(true);
                    int newcost = GatchaManager.GATCHA_COST - saveService.Save.Gold;
                    Text buttonText = noGoldGatchaButton.GetComponentInChildren<Text>();
                    buttonText.text = DataManager.Instance.Translation.GetTranslation("X GOLD REMAINING", newcost.ToString());
                }
            }
            else
            {
                // The lever is only wired with enough gold, to the rainbow or plain button by the
                // day's state and to the control panel's touch.
                LongPressEventTrigger button = RainbowDayManager.Instance.IsRainbowDay ? rainbowPushButton : pushButton;
                button.gameObject.SetActive(true);
                button.onPressStarted.AddListener(PushGatcha);
                button.onPressStopped.AddListener(ReleaseGatcha);
                controlPanel.OnTouch += PushGatcha;
                controlPanel.OnEndTouch += ReleaseGatcha;
            }
            backToMenuButton.gameObject.SetActive(true);
            backToMenuButton.onClick.AddListener(GoToMenu);
            gold.enabled = true;
            glassButton.gameObject.SetActive(false);
            gatchaManager.Glass = 0;
            // The four callbacks reset the round, open the gallery, retry and start play. wonSkin
            // is read when each one runs, so it holds the latest draw.
            UIManager.Instance.TurnaroundScreen.PreparePaidGatchaUI(() =>
            {
                ResetGatcha();
            },
            () =>
            {
                GoToGallery(wonSkin);
            },
            () =>
            {
                RetryGatcha();
            },
            () =>
            {
                UseSkinAndPlay(wonSkin);
            });
        }

        /// <summary>
        /// First-run round: the lever is wired without a gold check, and the result screen gets a
        /// single callback that ends the first run.
        /// </summary>
        private void InitFTUEGatcha()
        {
            gold.gameObject.SetActive(true);
            gold.text = saveService.Save.Gold + " G";
            menuAnimator.SetBool(isIn, true);

            LongPressEventTrigger button = RainbowDayManager.Instance.IsRainbowDay ? rainbowPushButton : pushButton;
            button.gameObject.SetActive(true);
            button.onPressStarted.AddListener(PushGatcha);
            button.onPressStopped.AddListener(ReleaseGatcha);
            controlPanel.OnTouch += PushGatcha;
            controlPanel.OnEndTouch += ReleaseGatcha;

            gold.enabled = true;
            gatchaManager.Glass = 0;
            UIManager.Instance.TurnaroundScreen.PrepareFTUEGatchaUI(() =>
            {
                // The first-run path ends here: later starts go through Loading to the main menu,
                // and the end screen no longer offers the first-run gatcha.
                saveService.Global.content.FTUE = false;
                saveService.Global.content.FTUEStep = GlobalData.FTUEStep.Completed;
                saveService.SaveGlobal(() => Kilogger.Debug("GLOBAL SAVED AFTER FTUE GATCHA"));
                ApplicationManager.Instance.LoadMainMenu();
            });
        }

        /// <summary>
        /// Free round, also used for a retry, with gold hidden. With canRetry the paid result
        /// screen is reused so a retry is offered; a retry itself passes canRetry false, so its
        /// result screen offers none.
        /// </summary>
        private void InitFreeGatcha()
        {
            gold.gameObject.SetActive(false);
            menuAnimator.SetBool(isIn, true);

            LongPressEventTrigger button = RainbowDayManager.Instance.IsRainbowDay ? freeRainbowPushButton : freePushButton;
            button.gameObject.SetActive(true);
            button.onPressStarted.AddListener(PushGatcha);
            button.onPressStopped.AddListener(ReleaseGatcha);
            controlPanel.OnTouch += PushGatcha;
            controlPanel.OnEndTouch += ReleaseGatcha;

            glassButton.gameObject.SetActive(false);
            gatchaManager.Glass = 0;

            if (canRetry)
            {
                UIManager.Instance.TurnaroundScreen.PreparePaidGatchaUI(() =>
                {
                    ResetGatcha();
                },
                () =>
                {
                    GoToGallery(wonSkin);
                },
                () =>
                {
                    RetryGatcha();
                },
                () =>
                {
                    UseSkinAndPlay(wonSkin);
                });
            }
            else
            {
                UIManager.Instance.TurnaroundScreen.PrepareFreeGatchaUI(() =>
                {
                    ResetGatcha();
                }, () =>
                {
                    GoToGallery(wonSkin);
                },
                () =>
                {
                    UseSkinAndPlay(wonSkin);
                });
            }
        }

        void Update()
        {
            // Invokes the button's onClick so GoToMenu's ad guard still applies; in free and
            // first-run rounds Init adds no listener to it.
            if (Input.GetKeyUp(KeyCode.Escape) && canBackButton)
            {
                backToMenuButton.onClick.Invoke();
            }
        }

        /// <summary>
        /// Each pass waits for the end of the frame, then moves the lever, water and glass levels
        /// through GatchaManager's public fields.
        /// </summary>
        IEnumerator UpdateCoroutine()
        {
            while (true)
            {

#pragma warning disable 
                yield return new WaitForEndOfFrame();

                // While held and not full, time climbs by deltaTime/completeTime, so with
                // completeTime 2 a steady hold reaches the curve's end after 2 s.
                if (isPushed && gatchaManager.Glass < 1)
                {
                    time += Time.deltaTime / completeTime;
                    time = Mathf.Clamp(time, 0, 1);
                    float value = leverAnimationCurve.Evaluate(time);
                    gatchaManager.SetLevier(value);

                    // Water starts only once the curve value passes 0.9. It then rises and is
                    // pinned at 0.4, which still passes the <= 0.4 test, so it stays there while
                    // held. The glass fills at 1 per second from water 0.3, about a second to
                    // full.
                    if (gatchaManager.Water <= 0.4f)
                    {
                        if (value > 0.9)
                        {
                            gatchaManager.Water += Time.deltaTime;
                            if (gatchaManager.Water >= 0.4f) gatchaManager.Water = 0.4f;

                            if (gatchaManager.Water >= 0.3f)
                            {
                                gatchaManager.Glass = Mathf.Clamp(gatchaManager.Glass + Time.deltaTime * 1, 0, 1);
                            }
                        }
                    }
                    else
                    {
                        // Reached only with water above 0.4, as after a release. The water keeps
                        // flowing, adds to the glass below 0.7 and wraps to 0 past 1.
                        gatchaManager.Water += Time.deltaTime;
                        if (gatchaManager.Water < 0.7f) gatchaManager.Glass += Time.deltaTime * 1;
                        if (gatchaManager.Water > 1) gatchaManager.Water = 0;
                    }
                }
                else
                {
                    // Released: the lever eases back at the same rate, and water already flowing
                    // runs to 1 and resets to 0, filling the glass only between 0.3 and 0.6.
                    time -= Time.deltaTime / completeTime;
                    time = Mathf.Clamp(time, 0, 1);
                    gatchaManager.SetLevier(leverAnimationCurve.Evaluate(time));
                    if (gatchaManager.Water > 0)
                    {
                        gatchaManager.Water += Time.deltaTime;
                        if (gatchaManager.Water > 0.3f && gatchaManager.Water < 0.6f) gatchaManager.Glass = Mathf.Clamp(gatchaManager.Glass + Time.deltaTime * 1, 0, 1);
                        if (gatchaManager.Water > 1) gatchaManager.Water = 0;
                    }
                }

                // A full glass drops the press and fires the machine's trigger, once per round
                // because of isPerformingGatchaAnim.
                if (gatchaManager.Glass >= 1 && !isPerformingGatchaAnim)
                {
                    isPushed = false;
                    isPerformingGatchaAnim = true;
                    gatchaManager.GlassFull();
                }
#pragma warning restore 
            }
        }

        /// <summary>
        /// Without internet it shows a popup and re-runs Init on OK. A watched ad sends the offer
        /// as triggered, runs the lucky-card game and adds its gold, then shows the reward screen
        /// and re-runs Init when that closes. A skipped ad sends the offer as skipped and re-runs
        /// Init.
        /// </summary>
        private void EarnGoldAd()
        {
            // Set before the ad so the back button is ignored meanwhile; cleared when the ad
            // answers or when there is no connection.
            AdButtonClicked = true;
            if (InternetConnectivityChecker.Instance.IsConnectedToInternet)
            {
                AdsManager.Instance.ShowRewardedAd((success) =>
                {
                    AdButtonClicked = false;
                    if (success)
                    {
                        if (goldPointcutEvent != null)
                        {
                            goldPointcutEvent.skipped = false;
                            goldPointcutEvent.triggered = true;
                            Services.GetService<AnalyticsService>().SendEvent(goldPointcutEvent);
                        }

                        goldPointcutEvent = null;

                        LuckyCardLauncher.LaunchMiniGame(reward =>
                        {
                            Services.GetService<AnalyticsService>().SendEvent(new CardsEvent()
                            {
                                goldWon = (int)reward,
                            });

                            // On error the 20 gold that the reward screen shows are added; either
                            // way the screen closes with Init, which checks gold again.
                            if (reward != SpinReward.error)
                            {
                                saveService.Save.AddGold((int)reward);

                                saveService.SaveGame(saveSuccess =>
                                {
                                    Kilogger.Debug("SAVE GAME AFTER AD WATCH : " + saveSuccess);
                                }, true);

                                // The mini game is unloaded 0.3 s later in unscaled time, after
                                // the reward screen has been asked to show.
                                StartCoroutine(DelayCall(() =>
                                {
                                    LuckyCardLauncher.UnloadMiniGame();
                                }, 0.3f));

                                UIManager.Instance.WinReward.Show(reward, false, (doubleReward) =>
                                {
                                    Init();
                                });
                            }
                            else
                            {
                                saveService.Save.AddGold((int)SpinReward.g20);
                                saveService.SaveGame(saveSuccess =>
                                {
                                    Kilogger.Debug("SAVE GAME AFTER AD WATCH : " + saveSuccess);
                                }, true);

                                UIManager.Instance.WinReward.Show(SpinReward.g20, false, (doubleReward) =>
                                {
                                    Init();
                                });
                            }
                        });
                    }
                    else
                    {
                        if (goldPointcutEvent != null)
                        {
                            goldPointcutEvent.skipped = true;
                            goldPointcutEvent.triggered = true;
                            Services.GetService<AnalyticsService>().SendEvent(goldPointcutEvent);
                        }

                        goldPointcutEvent = null;

                        Init();
                    }

                }, AdsVideoEnum.mainmenu_gold_to_gatcha);
            }
            else
            {
                AdButtonClicked = false;
                UIManager.Instance.Popup.DisplayPopup(DataManager.Instance.Translation["NO INTERNET"], DataManager.Instance.Translation["OK"], () =>
                {
                    Init();
                });
            }
        }

        private IEnumerator DelayCall(System.Action a, float time)
        {
            yield return new WaitForSecondsRealtime(time);
            a();
        }

        private void GoToMenu()
        {
            // Ignored while an ad is pending. An unresolved gold offer is sent before leaving, but
            // the gatcha event is not sent on this path.
            if (AdButtonClicked) return;

            if (goldPointcutEvent != null)
            {
                Services.GetService<AnalyticsService>().SendEvent(goldPointcutEvent);
            }

            ApplicationManager.Instance.LoadMainMenu();
        }

        private void GoToGallery(Skin skin)
        {
            if (goldPointcutEvent != null)
            {
                Services.GetService<AnalyticsService>().SendEvent(goldPointcutEvent);
            }

            Services.GetService<AnalyticsService>().SendEvent(gatchaEvent);

            ApplicationManager.Instance.OpenMainMenuToGallery(skin);
        }

        private void PushGatcha()
        {
            isPushed = true;
        }

        private void ReleaseGatcha()
        {
            isPushed = false;
        }

        /// <summary>
        /// Slides the menu out and shows the glass button a frame later. In a non-free round it
        /// also starts the displayed gold count-down from the current balance; the gold itself is
        /// only taken when the glass is tapped.
        /// </summary>
        public void GlassFull()
        {
            menuAnimator.SetBool(isIn, false);

            StartCoroutine(DisplayGlassButton());

            if (!freeGatcha)
            {
                removeGoldCoroutine = StartCoroutine(RemoveGold(saveService.Save.Gold));
            }
        }

        /// <summary>
        /// Counts the label from startGold down to startGold - GATCHA_COST, so with 500 gold it
        /// ends at 400G; Init stops it if a new round begins first.
        /// </summary>
        IEnumerator RemoveGold(int startGold)
        {
            for (int i = 0; i <= GatchaManager.GATCHA_COST; i++)
            {
                yield return new WaitForSeconds(goldRemovalAnimationSpeed);
                gold.text = (startGold - i) + "G";
            }
        }

        IEnumerator DisplayGlassButton()
        {
            yield return new WaitForEndOfFrame();
            glassButton.gameObject.SetActive(true);
            glassButton.onClick.AddListener(GlassButtonClicked);
        }

        /// <summary>
        /// Removing the listener and hiding the button first lets each round draw once. The draw
        /// excludes the skin being retried, and the result screen opens a frame later.
        /// </summary>
        private void GlassButtonClicked()
        {
            glassButton.onClick.RemoveAllListeners();
            glassButton.gameObject.SetActive(false);

            bool isNewOrNewlyShiny;

            bool isNew, isShiny;

            isNewOrNewlyShiny = gatchaManager.GlassClicked(out wonSkin, freeGatcha, out isNew, out isShiny, previouslyWonSkin);

            GatchaCoroutine = StartCoroutine(FlushCompleted(isNewOrNewlyShiny));

            // A retry fills the second slot. A first round fills the first slot and sets the
            // second to Empty, so an event without a retry still has every field set.
            if (gatchaEvent.reroll)
            {
                gatchaEvent.secondFluffy = wonSkin.name;
                gatchaEvent.secondFluffyNew = isNewOrNewlyShiny;
                gatchaEvent.secondFluffyShiny = isShiny;
            }
            else
            {
                gatchaEvent.firstFluffy = wonSkin.name;
                gatchaEvent.firstFluffyNew = isNewOrNewlyShiny;
                gatchaEvent.firstIsShiny = isShiny;
                gatchaEvent.secondFluffy = "Empty";
                gatchaEvent.secondFluffyNew = false;
                gatchaEvent.secondFluffyShiny = false;
            }
        }

        IEnumerator FlushCompleted(bool isNewOrNewlyShiny)
        {
            yield return new WaitForEndOfFrame();
            gold.enabled = false;
            canBackButton = false;
            // canRetry decides whether the result screen offers another draw.
            UIManager.Instance.TurnaroundScreen.Show(wonSkin, canRetry, isNewOrNewlyShiny);
        }

        /// <summary>
        /// Sends the pending events and drops the gatcha event so the next Init builds a fresh one.
        /// It then releases the glass and calls Init with its defaults, which select a paid round.
        /// </summary>
        void ResetGatcha()
        {
            if (goldPointcutEvent != null)
            {
                Services.GetService<AnalyticsService>().SendEvent(goldPointcutEvent);
            }

            Services.GetService<AnalyticsService>().SendEvent(gatchaEvent);
            gatchaEvent = null;

            canBackButton = true;
            StopCoroutine(GatchaCoroutine);
            gatchaManager.OkClicked();
            Init();
        }

        /// <summary>
        /// Takes the prize back through ReleaseFluffy, marks the event as a reroll and starts a
        /// free round that cannot be retried and excludes the prize just won.
        /// </summary>
        void RetryGatcha()
        {
            StopCoroutine(GatchaCoroutine);
            gatchaManager.OkClicked();
            gatchaManager.ReleaseFluffy(wonSkin);

            gatchaEvent.reroll = true;
            Init(true, false, false, wonSkin);
        }

        void UseSkinAndPlay(Skin wonskin)
        {
            if (goldPointcutEvent != null)
            {
                Services.GetService<AnalyticsService>().SendEvent(goldPointcutEvent);
            }

            Services.GetService<AnalyticsService>().SendEvent(gatchaEvent);
            gatchaEvent = null;

            // The skin is equipped from the wonSkin field by its guid before the game starts.
            saveService.Save.SetCurrentSkin(wonSkin.guid);
            ApplicationManager.Instance.StartGame();
        }
    }
}
