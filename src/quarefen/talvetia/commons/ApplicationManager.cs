 /*
  * Drives the app's top-level flow as a state machine over ApplicationState. Launch goes Startup,
  * then Splash, then FTUE or Loading depending on a saved flag, and Loading ends in Main. Scene
  * groups load through SceneList.Load, and each load's completion callback moves the flow on. Most
  * navigation wraps a load in a TransitionPanelManager TransitionStart/TransitionEnd pair so the
  * panel covers it. A minimum splash time, tracked by the splashTimeOver flag, holds the loading
  * screen until both the load and that timer are done. Per-state work lives in methods named after
  * each state, with _EnterState and _ExitState suffixes.
  */
 using System.Collections;
using UnityEngine;

using quarefen.core;
using quarefen.scenesmanagement;
using quarefen.services.analytics;
using telvivik.fluffyfall.analytics;
using telvivik.fluffyfall.calendar;
using telvivik.fluffyfall.game;
using telvivik.fluffyfall.gatcha;
using telvivik.fluffyfall.notifications;
using telvivik.fluffyfall.skins;
using telvivik.fluffyfall.splash;
using telvivik.fluffyfall.ui;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.services.shader;

namespace quarefen.talvetia.commons
{
    /// <summary>
    /// Startup, Splash and Loading are entered only from the launch flow in this class, FTUE also
    /// through LoadFTUE, and Main, Gatcha and Game through the public navigation methods.
    /// </summary>
    public enum ApplicationState
    {
        Startup,
        Splash,
        Loading,
        FTUE,
        Main,
        Gatcha,
        Game,
    }

    public class ApplicationManager : StateMachine<ApplicationState>
    {
        #region INSPECTOR VARIABLES

        [Header("Utils")]
        [SerializeField]
        private SceneList utilsScenes;

        [Header("Splash")]
        [Space]
        [SerializeField]
        private float splashTime;
        /// <summary>
        /// Set once by SplashCoroutine after splashTime and never cleared, so after launch
        /// waitForSplashEnd passes straight through to its callback.
        /// </summary>
        private bool splashTimeOver;
        [SerializeField]
        private SplashProcessNoCloud splashProcessNoCloud;
        [SerializeField]
        private LoadingScreenController loadingScreen;

        [Header("Gatcha")]
        [Space]
        [SerializeField]
        private SceneList GatchaScenes;

        [Header("UI")]
        [Space]
        [SerializeField]
        private SceneList UIScenes;

        [Header("Game")]
        [Space]
        [SerializeField]
        private SceneList gameScenes;

        [Header("FTUE")]
        [Space]
        [SerializeField]
        private SceneList introScenes;

        #endregion

        #region PRIVATE VARIABLES
        private static ApplicationManager instance;

        /// <summary>
        /// Set by OpenMainMenuToGallery and read only once the main UI has reloaded, when the
        /// gallery opens.
        /// </summary>
        Skin skinToFocus;
        #endregion

        #region PROPERTIES
        public static ApplicationManager Instance
        {
            get
            {
                // Looks the manager up lazily on first access; when none exists it logs a warning
                // and returns null, so callers get null rather than an exception.
                if (!instance)
                {
                    instance = FindObjectOfType<ApplicationManager>();
                    if (!instance)
                    {
                        Kilogger.Warn("There is no ApplicationManager but one script is trying to access it");
                    }
                }
                return instance;
            }
        }
        #endregion

        #region MONOBEHAVIOUR CALLBACKS

        private void Awake()
        {
            // The first manager to wake keeps the static slot, and any later copy destroys its own
            // GameObject.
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

        public void Start()
        {
            // Kept across scene loads, since every later state loads other scene lists while this
            // object must survive to drive them.
            DontDestroyOnLoad(this.gameObject);

            AnalyticsService analyticsService = Services.GetService<AnalyticsService>();

            // A fresh session event is installed before any state runs; ApplicationCloseHandler
            // sends and replaces it on each suspend.
            analyticsService.SetSessionEvent(new SessionEvent());

            SetState(ApplicationState.Startup);
        }
        #endregion 


        #region START STATE

        void Startup_EnterState()
        {
            ScreenManager.Instance.Init();
            // The loading screen stays up from here until Loading or FTUE destroys it after the
            // splash wait.
            loadingScreen.DisplayLoadingScreen();

            SetState(ApplicationState.Splash);
        }

        void Startup_Update()
        {
            
        }

        void Startup_ExitState()
        {
            
        }
        #endregion

        #region SLPASH SCREEN STATE

        void Splash_EnterState ()
        {   
            Kilogger.Debug("APPLICATION MANAGER :: SPLASH_ENTERSTATE");

            StartCoroutine(SplashCoroutine());
        }

        IEnumerator SplashCoroutine()
        {
            yield return new WaitForSeconds(0.3f);

            // The splash process starts only inside the load callback, after UIManager has
            // initialized the utils UI from these scenes.
            SceneList.Load(utilsScenes, true, () =>
            {
                UIManager.Instance.InitializeUtilsUIS();

                splashProcessNoCloud.StartProcess(() =>
                {
                    OnSplashProcesOver();
                });
            });

            // splashTime is counted from when SceneList.Load returns, not from its callback, so it
            // is a minimum display time that overlaps loading; e.g. with splashTime 3, a flow that
            // finishes loading after 1 s still waits until the flag is set about 3.3 s after
            // Splash began.
            yield return new WaitForSeconds(splashTime);

            splashTimeOver = true;
        }

        void OnSplashProcesOver()
        {
            SaveService saveService = Services.GetService<SaveService>();
            
            // A true FTUE flag in the global save sends the player to the FTUE state instead of
            // the main UI load.
            if (saveService.Global.content.FTUE)
            {
                SetState(ApplicationState.FTUE);
            }
            else
            {
                SetState(ApplicationState.Loading);
            }
        }

        IEnumerator waitForSplashEnd(System.Action callback)
        {
            // Polls once per frame; if the flag is already set, the callback runs inside the
            // StartCoroutine call itself.
            while (!splashTimeOver)
            {
                yield return new WaitForEndOfFrame();
            }

            callback();
        }
        #endregion

        #region LOADING STATE
        void Loading_EnterState ()
        {
            // The main UI load and the splash timer must both finish before the loading screen
            // goes away and Main is entered; whichever ends last releases it.
            LoadMain(() =>
            {
                StartCoroutine(waitForSplashEnd(() =>
                {
                    loadingScreen.Destroy();

                    SetState(ApplicationState.Main);

                
                    AudioManager.Instance.Init();

                    // When a reward is claimable, the calendar is shown before the main menu.
                    GetCalendarReward(() =>
                    {
                        UIManager.Instance.ShowMainMenu();
                    });
                }));
            });
        }

        /// <summary>
        /// Used by the launch Loading state, LoadMainMenu and OpenMainMenuToGallery: it loads the
        /// UI scene list, initializes the menu UI and calls UnsubscribeNotifications before the
        /// optional callback.
        /// </summary>
        void LoadMain(System.Action callback)
        {
            SceneList.Load(UIScenes, true, () =>
            {
                UIManager.Instance.InitializeMenuUI();
                NotificationsManager.Instance.UnsubscribeNotifications();

                if (callback != null)
                {
                    callback();
                }
            });
        }

        void Loading_ExitState()
        {
            
        }
        #endregion

        #region FTUE STATE

        public void LoadFTUE()
        {
            SetState(ApplicationState.FTUE);
        }

        void FTUE_EnterState()
        {
            

            // On this path FTUE, not Loading, destroys the loading screen once the splash timer
            // has run.
            StartCoroutine(waitForSplashEnd(() =>
            {
                loadingScreen.Destroy();

                AudioManager.Instance.Init();

                SaveService saveService = Services.GetService<SaveService>();

                // At step 0 the intro scenes play behind a transition and OnIntroEnd later starts
                // the game; any other step skips the intro and enters Game directly.
                if (saveService.Global.content.FTUEStep == 0)
                {
                    TransitionPanelManager.Instance.TransitionStart(FTUE_Intro_OnTransistionStart);  
                }
                else
                {
                    StartGame();
                }
            }));
        }

        void FTUE_Intro_OnTransistionStart()
        {
            ShadersService shadersService = Services.GetService<ShadersService>();
            // The game shader collection is warmed before the intro loads; the transition panel
            // stays up until the intro scenes finish loading.
            shadersService.WarmupCollection(ShaderCollection.game);

            // Unlike the other loads here, the intro list passes false as the second
            // SceneList.Load argument.
            SceneList.Load(introScenes, false, () =>
            {
                TransitionPanelManager.Instance.TransitionEnd();
            });

        }

        public void OnIntroEnd()
        {
            StartGame();   
        }
        #endregion

        #region GATCHA STATE
        
        //GATCHA FULL MODE
        public void OpenFreeGatcha()
        {
            TransitionPanelManager.Instance.TransitionStart(OpenFreeGatchaTransitionCallback);
        }

        /// <summary>
        /// Gatcha is entered only once the transition panel covers the screen, and the panel lifts
        /// after GatchaMenuManager is initialized from the loaded scenes.
        /// </summary>
        void OpenFreeGatchaTransitionCallback()
        {
            SetState(ApplicationState.Gatcha);

            ShadersService shadersService = Services.GetService<ShadersService>();
            shadersService.WarmupCollection(ShaderCollection.gatcha);

            SceneList.Load(GatchaScenes, true, () =>
            {
                UIManager.Instance.ShowGatchaUI();
                // The three gatcha entry points differ only in these Init flags: (true, true,
                // false) here, (false, true, false) for OpenGatcha and (false, false, true) for
                // OpenFTUEGatcha.
                FindObjectOfType<GatchaMenuManager>().Init(true, true,    false);
                TransitionPanelManager.Instance.TransitionEnd();
            });
        }

        //GATCHA NORMAL MODE
        public void OpenGatcha()
        {
            TransitionPanelManager.Instance.TransitionStart(OpenGatchaTransitionCallback);
        }

        void OpenGatchaTransitionCallback()
        {
            SetState(ApplicationState.Gatcha);

            ShadersService shadersService = Services.GetService<ShadersService>();
            shadersService.WarmupCollection(ShaderCollection.gatcha);

            SceneList.Load(GatchaScenes, true, () =>
            {
                UIManager.Instance.ShowGatchaUI();
                FindObjectOfType<GatchaMenuManager>().Init(false, true, false);

                TransitionPanelManager.Instance.TransitionEnd();
            });
        }

        //GATCHA FTUE MODE
        public void OpenFTUEGatcha()
        {
            TransitionPanelManager.Instance.TransitionStart(OpenFTUEGatchaTransitionCallback);
        }

        void OpenFTUEGatchaTransitionCallback()
        {
            SetState(ApplicationState.Gatcha);

            ShadersService shadersService = Services.GetService<ShadersService>();
            shadersService.WarmupCollection(ShaderCollection.gatcha);

            SceneList.Load(GatchaScenes, true, () =>
            {
                UIManager.Instance.ShowGatchaUI();
                FindObjectOfType<GatchaMenuManager>().Init(false, false, true);

                TransitionPanelManager.Instance.TransitionEnd();
            });
        }

        void Gatcha_EnterState()
        {
            // Gatcha uses the same Main audio state as the main menu.
            AudioManager.Instance.CurrentState = AudioManager.GameStates.Main;
        }

        void Gatcha_ExitState()
        {

        }

        #endregion

        #region MAIN
        void Main_EnterState ()
        {
            AudioManager.Instance.CurrentState = AudioManager.GameStates.Main;
        }

        void Main_ExitState ()
        {
            
        }
        #endregion

        #region MAIN MENU STATE
        public void LoadMainMenu ()
        {
            // Menu shaders are warmed before the transition starts, while the other paths warm
            // theirs inside the transition callback.
            ShadersService shadersService = Services.GetService<ShadersService>();
            shadersService.WarmupCollection(ShaderCollection.menu);

            TransitionPanelManager.Instance.TransitionStart(LoadMainMenuTransitionCallback);
        }

        void LoadMainMenuTransitionCallback ()
        {
            UIManager.Instance.UICamera.Enable();
            // Main is set and the panel lifted only in LoadMain's callback, so the menu is ready
            // when it becomes visible; the calendar check then runs before ShowMainMenu, as at
            // launch.
            LoadMain(() =>
            {
                SetState(ApplicationState.Main);
                TransitionPanelManager.Instance.TransitionEnd();

                GetCalendarReward(() =>
                {
                    UIManager.Instance.ShowMainMenu();
                });
            });
        }

        void GetCalendarReward(System.Action callback)
        {
            RewardCalendarService calendarService = Services.GetService<RewardCalendarService>();
            // When a reward is claimable, the callback is handed to ShowCalendar instead of being
            // run here; otherwise it runs at once when not null.
            if (calendarService.HasARewardToClaim)
            {
                calendarService.ShowCalendar(callback);
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        public void OpenMainMenuToGallery(Skin focusOnSkin)
        {
            TransitionPanelManager.Instance.TransitionStart(OpenMainMenuToGalleryTransitionCallback);

            skinToFocus = focusOnSkin;
        }

        /// <summary>
        /// Reads skinToFocus only after LoadMain completes, so the gallery opens on the skin passed
        /// to OpenMainMenuToGallery; no calendar check runs on this path.
        /// </summary>
        void OpenMainMenuToGalleryTransitionCallback()
        {
            UIManager.Instance.UICamera.Enable();
            LoadMain(() =>
            {
                SetState(ApplicationState.Main);
                
                UIManager.Instance.OpenGallery(skinToFocus);

                TransitionPanelManager.Instance.TransitionEnd();
            });
        }

        #endregion

        #region GAME STATE
        public void Game_EnterState()
        {
            TransitionPanelManager.Instance.TransitionStart(Game_EnterStateTransitionCallback);
        }

        void Game_EnterStateTransitionCallback()
        {
            ShadersService shadersService = Services.GetService<ShadersService>();
            shadersService.WarmupCollection(ShaderCollection.game);


            // Inside the load callback, the game UI and GameManager are initialized and the panel
            // lifts, and only then does GameManager.StartGame(false) run.
            SceneList.Load(gameScenes, true, () =>
            {
                UIManager.Instance.InitializeGameUI();
                GameManager.Instance.Init();
                TransitionPanelManager.Instance.TransitionEnd();

                GameManager.Instance.StartGame(false);
            });
        }

        public void StartGame()
        {
            SetState(ApplicationState.Game);
        }
        #endregion

        public void QuitGame()
        {
            // Leaving a game goes back through LoadMainMenu, which warms menu shaders and reloads
            // the UI scenes; the state changes to Main only after that load.
            LoadMainMenu();
        }

        public void Game_ExitState()
        { 
        }
    }
}
