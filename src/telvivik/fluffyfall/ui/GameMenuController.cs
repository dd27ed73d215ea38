/*
 * Drives the in-game HUD. It shows score and gold, runs pause and resume, and toggles the tutorial
 * hint, mostly by setting triggers and bools on gameMenuAnimator. Start seeds the score text from
 * the save service, wires the four buttons and listens for the app being paused. The pause
 * button's single listener is swapped between DoPause and DoUnpause, so one button toggles, and
 * resuming waits for a 1.5 second countdown before GameManager is unpaused. canPause is false
 * until DisableHint runs and again after a restart; it gates Escape and the app-pause hook.
 */
using DG.Tweening;
using telvivik.fluffyfall.challenges.ui;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.effects;
using telvivik.fluffyfall.game;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using quarefen.core;
using Attribute = telvivik.fluffyfall.skins.Attribute;

namespace telvivik.fluffyfall.ui
{
    public class GameMenuController : HideableUI
    {
        public MissionStartGameUI MissionUI => missionUI;

        public ChallengeGameplayHUD ChallengeHUD => challengeHUD;

        public ScoreFlammesManager FireManager => fireManager;

        public IceEffectManager IceManager => iceManager;

        public ScreenEffectManager ScreenEffectManager => sem;

        public WaterEffect WaterEffect => waterEffect;

        #region Animator_Triggers   
        /// <summary>
        /// Hashed once per class so animator calls pass ints instead of strings; SHOW_BEST_SCORE
        /// hashes the same name as TOGGLE_SHOW_BEST_SCORE.
        /// </summary>
        static int SHOW_SCORE = Animator.StringToHash("ShowScore");
        static int TOGGLE_SHOW_BEST_SCORE = Animator.StringToHash("ShowBestScore");
        static int TOGGLE_SHOW_END_SCORE = Animator.StringToHash("ShowEndScore");
        static int SHOW_BEST_SCORE = Animator.StringToHash("ShowBestScore");
        static int SHOW_END_SCORE = Animator.StringToHash("EndScore");
        static int HIDE_MENU = Animator.StringToHash("CloseMenu");
        static int SHOW_GOLD = Animator.StringToHash("ShowGold");
        static int SHOW_TUTORIAL = Animator.StringToHash("ENTER_TUTORIAL");
        static int HIDE_TUTORIAL = Animator.StringToHash("EXIT_TUTORIAL");
        static int PAUSE_COUNTDOWN = Animator.StringToHash("START_COUNTDOWN");
        static int RESET_COUNTDOWN = Animator.StringToHash("RESET_COUNTDOWN");
        static int HIDE_PAUSE = Animator.StringToHash("HidePauseButton");
        static int BACK_MENU = Animator.StringToHash("BackToMenu");
        static int IS_CHALLENGE = Animator.StringToHash("IsChallenge");
        #endregion

        #region Serialized_Fields
        [Header("Animators")]
        [SerializeField]
        private Animator gameMenuAnimator;
        [SerializeField]
        private Animator pauseCountDownAnimator;

        [Header("Panels")]
        [SerializeField]
        private ScoreText scoreText;
        [SerializeField]
        private GameObject hintPanel;
        [SerializeField]
        private MissionStartGameUI missionUI;
        [SerializeField]
        private PauseScreenController pausePanel;
        [SerializeField]
        private BestScorePanelManager bestScoreBanner;
        [SerializeField]
        private ChallengeGameplayHUD challengeHUD;

        [Header("Buttons")]
        [SerializeField]
        private Button pauseButton;
        [SerializeField]
        private Button unpauseButton;
        [SerializeField]
        private Button restartButton;
        [SerializeField]
        private Button quitButton;

        [Header("Effects")]
        [SerializeField]
        private ScoreFlammesManager fireManager;
        [SerializeField]
        private IceEffectManager iceManager;
        [SerializeField]
        private ScreenEffectManager sem;
        [SerializeField]
        private WaterEffect waterEffect;

        /// <summary>
        /// Seconds between each one-gold step in AddGoldsCoroutine.
        /// </summary>
        [SerializeField, Range(0, 1)]
        private float addGoldAnimationTime;
        #endregion

        #region Private_Fields
        private bool isPaused;
        /// <summary>
        /// Starts false, so neither Escape nor an app pause can pause the game until DisableHint
        /// has run; the pause button does not check it.
        /// </summary>
        private bool canPause;
        private bool hintEnabled;
        /// <summary>
        /// Kept so that a new pause can stop a resume countdown that is still running.
        /// </summary>
        private Coroutine pauseExitCountDown;
        #endregion

        #region MonoBehaviour_Methods

        private void Start()
        {
            // Start calls DoShow directly rather than Show, so Hidden and the canvas group keep
            // the hidden state that Awake set.
            scoreText.Score = 0;
            gameMenuAnimator.gameObject.SetActive(true);
            pausePanel.gameObject.SetActive(true);

            //Setup buttons listeners
            pauseButton.onClick.AddListener(() => { DoPause(); });
            unpauseButton.onClick.AddListener(() => { DoUnpause(); });
            restartButton.onClick.AddListener(() => { DoRestart(); });
            quitButton.onClick.AddListener(() => { DoQuit(); });
            var saveService = Services.GetService<SaveService>();
            scoreText.BestScore = saveService.Save.BestScore;
            scoreText.Gold = saveService.Save.Gold;
            // The gold bonus indicators come from skin attributes; the first asks the skin, the
            // second asks the save.
            scoreText.DisplayMoreGold(saveService.Save.Skin.HasAttribute(Attribute.goldProbaUp));
            scoreText.DisplayGoldMultipler(saveService.Save.HasSkinAttribute(Attribute.goldValueUp));

            // Subscribed here and removed in OnDestroy, so a destroyed menu is not called back.
            ApplicationCloseHandler.Instance.OnPause += OnTriggerApplicationPause;

            this.DoShow();
        }

        void OnDestroy()
        {
            // A destroyed Unity object tests false, so unsubscribing is skipped once the handler
            // itself is gone.
            if (ApplicationCloseHandler.Instance)
            {
                ApplicationCloseHandler.Instance.OnPause -= OnTriggerApplicationPause;
            }
        }

        void OnTriggerApplicationPause(bool isPaused)
        {
            // The parameter shadows the field. The game is paused only when the app goes to the
            // background and pausing is allowed.
            if (isPaused && canPause)
            {
                DoPause();
            }
        }
        #endregion

        #region Pause_Methods
        private void DoPause()
        {
            // Outside a run there is nothing to pause, so the pause button and the app hook do
            // nothing there.
            if (GameManager.Instance == null || !GameManager.Instance.Ingame)
            {
                return;
            }

            isPaused = true;
            // Without this, a countdown started by an earlier resume would still call UnPause
            // after 1.5 seconds and resume the game under the pause panel.
            if (pauseExitCountDown != null)
            {
                StopCoroutine(pauseExitCountDown);
            }
            pauseCountDownAnimator.SetTrigger(RESET_COUNTDOWN);
            hintPanel.gameObject.SetActive(false);
            pausePanel.Show();
            GameManager.Instance.Pause();

            // From now on the same button resumes; DoUnpause, DoRestart and DoQuit set it back to
            // pause.
            pauseButton.onClick.RemoveAllListeners();
            pauseButton.onClick.AddListener(() => { DoUnpause(); });
        }

        private void DoUnpause()
        {
            isPaused = false;
            pausePanel.Hide();
            // The game stays paused until the countdown coroutine ends.
            pauseExitCountDown = StartCoroutine(PauseExitCountDown());

            pauseButton.onClick.RemoveAllListeners();
            pauseButton.onClick.AddListener(() => { DoPause(); });
        }
        #endregion

        IEnumerator PauseExitCountDown()
        {
            pauseCountDownAnimator.SetTrigger(PAUSE_COUNTDOWN);
            // Uses unscaled time, so the countdown runs whatever Time.timeScale is.
            yield return new WaitForSecondsRealtime(1.5f);
            GameManager.Instance.UnPause();
        }

        private void DoRestart()
        {
            // Pausing stays off after a restart until DisableHint enables it again.
            canPause = false;
            isPaused = false;
            pausePanel.Hide();

            pauseButton.onClick.RemoveAllListeners();
            pauseButton.onClick.AddListener(() => { DoPause(); });

            // Resumes at once, without the countdown, before restarting the run.
            GameManager.Instance.UnPause();
            GameManager.Instance.RestartGame();
        }

        private void DoQuit()
        {
            isPaused = false;
            pausePanel.Hide();

            pauseButton.onClick.RemoveAllListeners();
            pauseButton.onClick.AddListener(() => { DoPause(); });

            GameManager.Instance.UnPause();
            GameManager.Instance.QuitGame();
        }

        private void Update()
        {
            // Escape resumes when paused and pauses when allowed; it is ignored outside a run.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (!GameManager.Instance.Ingame) return;

                if (isPaused)
                {
                    DoUnpause();
                }
                else if (canPause)
                {
                    DoPause();
                }
            }
        }

        /// <summary>
        /// Called by HideableUI.Show and directly from Start; it only triggers the score animation.
        /// </summary>
        protected override void DoShow()
        {
            if (gameMenuAnimator)
            {
                ShowScore();
            }
        }

        /// <summary>
        /// Hiding the menu also closes the tutorial hint, which re-enables pausing.
        /// </summary>
        protected override void DoHide()
        {
            if (gameMenuAnimator)
            {
                DisableHint();
            }
        }

        public void EnableHint()
        {
            // The player cannot pause through Escape or the app hook while the hint shows.
            canPause = false;
            hintPanel.gameObject.SetActive(true);
            var anim = hintPanel.GetComponentInChildren<Animator>();
            // hintEnabled makes the show trigger fire once per hint, however often EnableHint is
            // called; DisableHint mirrors this.
            if (!hintEnabled)
            {
                anim.SetTrigger(SHOW_TUTORIAL);
                hintEnabled = true;
            }
            HideEndScore();
            ShowBestScore();
        }

        public void DisableHint()
        {
            canPause = true;
            var anim = hintPanel.GetComponentInChildren<Animator>();
            if (hintEnabled)
            {
                hintEnabled = false;
                anim.SetTrigger(HIDE_TUTORIAL);
            }
            HideBestScore();
        }

        #region Score_Displaying_Methods
        public void UpdateScore(float currentScore)
        {
            // The cast truncates, so 12.9 shows as 12.
            scoreText.Score = (int)currentScore;
        }

        public void SetScoreHiddenFTUE()
        {
            StartCoroutine(SetScoreHiddenFTUEtimer());
        }
        IEnumerator SetScoreHiddenFTUEtimer()
        {
            // A scaled one-second wait before the texts turn black.
            yield return new WaitForSeconds(1f);
            scoreText.BlackTexts();
        }

        public void SetScoreShown()
        {
            scoreText.WhiteTexts();
        }

        public void ShowScore()
        {
            if (gameMenuAnimator)
            {
                gameMenuAnimator.SetTrigger(SHOW_SCORE);
            }
        }

        public void ShowEndScore()
        {
            if (gameMenuAnimator)
            {
                // Bool parameters hold until they are changed, unlike the triggers used by
                // ShowScore and ShowGold.
                gameMenuAnimator.SetBool(TOGGLE_SHOW_END_SCORE, true);
            }
        }

        public void HideEndScore()
        {
            if (gameMenuAnimator)
            {
                gameMenuAnimator.SetBool(TOGGLE_SHOW_END_SCORE, false);
            }
        }

        public void ShowBestScore()
        {
            if (gameMenuAnimator)
            {
                gameMenuAnimator.SetBool(TOGGLE_SHOW_BEST_SCORE, true);
            }
        }

        public void HideBestScore()
        {
            if (gameMenuAnimator)
            {
                gameMenuAnimator.SetBool(TOGGLE_SHOW_BEST_SCORE, false);
            }
        }

        public void SetIsChallenge(bool isChallenge)
        {
            if (gameMenuAnimator)
            {
                gameMenuAnimator.SetBool(IS_CHALLENGE, isChallenge);
            }
        }
        #endregion

        public void AddGolds(int golds)
        {
            // Each call starts its own coroutine, so overlapping calls add their gold in parallel.
            StartCoroutine(AddGoldsCoroutine(golds));
        }

        IEnumerator AddGoldsCoroutine(int golds)
        {
            // The first gold is added at once; for example, 5 golds with addGoldAnimationTime 0.1
            // are added at 0, 0.1, 0.2, 0.3 and 0.4 seconds.
            for (int i = 0; i < golds; i++)
            {
                AddOneGold();
                yield return new WaitForSeconds(addGoldAnimationTime);
            }
        }

        public void AddOneGold()
        {
            scoreText.Gold++;
        }

        public void RemoveOneGold()
        {
            scoreText.Gold--;
        }

        public void ShowGold()
        {
            gameMenuAnimator.SetTrigger(SHOW_GOLD);
        }

        public void DisplayBestScoreBanner(int score)
        {
            bestScoreBanner.TriggerBanner();
        }

        /// <summary>
        /// Tweens the scale to zero over 0.1 seconds; ShowPauseButton tweens it back to 1 over 0.2
        /// seconds with an elastic ease.
        /// </summary>
        public void HidePauseButton()
        {
            pauseButton.transform.DOScale(0, 0.1f);
        }

        public void ShowPauseButton()
        {
            pauseButton.transform.DOScale(1, 0.2f).SetEase(Ease.OutElastic);
        }
    }
}
