/*
 * Runs each round of the falling game. Init wires the character, camera, ice and score display,
 * and must run before StartGame, which uses saveService, fluffy and iceManager. StartGame resets
 * the character, score, pools and UI, may offer a challenge, and starts StartupLoop. That loop
 * waits for the first move and then calls LaunchGameLoop, which runs GameLoop each frame for
 * distance, time, fall speed and score. OnGameLost, fired by the character's death or a challenge
 * win, ends the round. CurrentChallenge with its Accepted flag decides, step by step, whether
 * challenge or mission and best-score logic runs.
 */
namespace telvivik.fluffyfall.game {

using System;
using System.Collections;
using System.Collections.Generic;
using quarefen.core;
using telvivik.fluffyfall.analytics;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.missions;
using telvivik.fluffyfall.services;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.ui;
using telvivik.fluffyfall.skins;
using quarefen.talvetia.commons;
using quarefen.services.analytics;
using UnityEngine;
using DG.Tweening;
using static telvivik.fluffyfall.missions.MissionsAndAchievementsManager;
using Attribute = telvivik.fluffyfall.skins.Attribute;

public class GameManager : MonoBehaviour
{

    /// <summary>
    /// PlayerPrefs key under which EndGameUpdateRatePopup keeps a running count of ended games.
    /// </summary>
    private const string GAME_PLAYED_SINCE_LAST_PROMPT = "GAME_PLAYED_SINCE_LAST_PROMPT";

    // Static
    // ==================================================================
    static GameManager instance;
    /// <summary>
    /// Set in Init; StartGame, the score handler, UpdateScore and SaveDataEndgame all read it.
    /// </summary>
    SaveService saveService;
    
    // Public fields
    // ==================================================================
    public static GameManager Instance {
        get {
            // Unity's bool conversion also treats a destroyed GameManager as missing, so a fresh
            // search runs.
            if (!instance)
            {
                instance = FindObjectOfType<GameManager>();
                if (!instance)
                {
                    Kilogger.Warn("There is no GameManager but one script is trying to access it");
                }
            }
            return instance;
        }
    }

    [Header("Gameplay Setup")]
    [SerializeField] GameplaySetup pregameGameplay;
    /// <summary>
    /// Classic gameplay, switched to once the character first moves; pregameGameplay drives the
    /// waiting phase before that.
    /// </summary>
    [SerializeField] GameplaySetup gameplaySetup;
    /// <summary>
    /// Seconds that OnGameLost waits before it stops tube pooling.
    /// </summary>
    [SerializeField][Range(0,5)] float clearTubesDelay = 1f;
    /// <summary>
    /// Set by StartGame. When true, the same challenge is replayed: no new challenge is picked, the
    /// classic pool is not reloaded, missions are left alone, and the challenge's skin and scale
    /// are applied.
    /// </summary>
    bool retryChallenge;

    /// <summary>
    /// Seconds after LaunchGameLoop before points start counting.
    /// </summary>
    [SerializeField]
    [Range(0, 5)]
    float startGameDelay;

    /// <summary>
    /// Gate for UpdateScore. StartGameResetScore clears it and StartCountingPointsCoroutine sets
    /// it.
    /// </summary>
    bool startAcknowledgePoints;

    // Pooling
    [Header("Pooling")]
    [SerializeField] TubesPool tubesPool;
    /// <summary>
    /// StartGame subscribes to its gold events; OnGameLost, RestartGame and QuitGame unsubscribe.
    /// </summary>
    [SerializeField] GoldPooling goldPooling;

    // Fluffy
    [Header("Fluffy")]
    FluffyManager fluffy;
    /// <summary>
    /// Found among the children in Init; GameCamera dereferences it, so that property only works
    /// after Init.
    /// </summary>
    CameraFollow fluffyCamera;

    // Fog
    [Header("Fog")]
    [SerializeField]
    [Range(0.0f,200f)]
    float fogDistanceStartup;

    /// <summary>
    /// Fog end distance that LaunchGameLoop tweens to; fogDistanceStartup is applied at the start
    /// of StartupLoop.
    /// </summary>
    [SerializeField]
    [Range(0.0f, 200f)]
    float fogDistanceGame;


    /// <summary>
    /// Duration of that fog tween.
    /// </summary>
    [SerializeField]
    [Range(0.0f, 10f)]
    float fogAnimationTime;

    /// <summary>
    /// True from StartGameLoop until the first OnGameLost; it makes any later death in the same
    /// round a no-op.
    /// </summary>
    public bool Ingame { get; private set; }

    /// <summary>
    /// Negated y of the character, so falling down makes it grow; for example y = -40 gives 40.
    /// </summary>
    public float TotalDistance { get; private set; }
    /// <summary>
    /// Grows each frame by pointsPerMeter times the fall delta, once counting has started.
    /// </summary>
    public float currentScore { get; private set; }
    /// <summary>
    /// True only while StartupLoop waits for the first move; the challenge-declined callback reads
    /// it.
    /// </summary>
    bool IsInStartupLoop;


    /// <summary>
    /// Taken from this same GameObject in Init.
    /// </summary>
    IceManager iceManager;

    // Internal Fields
    // ==================================================================
    bool bestScoreBeaten;
    /// <summary>
    /// Analytics payload. StartGame creates a new one, gold handlers count into it, and
    /// EndGameSendAnalytics fills in the rest and sends it.
    /// </summary>
    GameEvent gameEvent;
    /// <summary>
    /// Seconds summed from Time.deltaTime. Waiting time is not counted, apart from the single tick
    /// in StartGameLoop.
    /// </summary>
    float currentGameTime;
    /// <summary>
    /// Handle of the running phase coroutine, first StartupLoop and then GameLoop, so that it can
    /// be stopped or replaced.
    /// </summary>
    IEnumerator currentLoop;
    /// <summary>
    /// Supplies pointsPerMeter, the acceleration curve and goldPopProbability for the active phase.
    /// </summary>
    public GameplaySetup CurrentGameplay { get; private set; }
    /// <summary>
    /// Can hold an offered challenge that is not yet accepted; the code checks Accepted before
    /// running any challenge logic.
    /// </summary>
    public Challenge CurrentChallenge { get; private set; }
    public bool IsInChallenge { get { return CurrentChallenge && CurrentChallenge.Accepted; } }

    // Accesors
    // ==================================================================

    public GoldPooling GoldPooling { get { return goldPooling; } }

    public FluffyManager Fluffy { get { return fluffy; } }

    public Camera GameCamera { get { return fluffyCamera.Camera; } }
    public IceManager IceManager { get { return iceManager; } }

    // Events 
    // ==================================================================
    public event Action<float> OnScoreChanged;
    /// <summary>
    /// Raised in StartGame before the character, score and pools are reset.
    /// </summary>
    public event Action OnGameInit;

    /// <summary>
    /// Raised after the end-of-round UI has been started.
    /// </summary>
    public event Action OnGameLostEvent;

    public event Action OnGamePaused;
    public event Action OnGameResumed;
    // Lifecycle
    // ==================================================================
    void Awake()
    {

        // This handle the singleton
        if (instance != null)
        {
            // Only a second, different GameManager destroys its GameObject; the first one
            // registered stays.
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

    /// <summary>
    /// Each call adds another subscription of these handlers, so repeated calls make them run
    /// repeatedly.
    /// </summary>
    public void Init()
    {
        Kilogger.Debug("GAME MANAGER :: INIT GAME");
        saveService = Services.GetService<SaveService>();

        // get references to main objects
        fluffyCamera = GetComponentInChildren<CameraFollow>();
        fluffy = GetComponentInChildren<FluffyManager>();
        fluffy.SetIdle();
        // Death from the character ends the round through OnGameLost.
        fluffy.OnFluffyDeath += OnGameLost;

        fluffy.OnIceCollision += OnIceCollision;

        UIManager.Instance.GameUI.HidePauseButton();

        // Outside an accepted challenge, this shows the best-score indicator once currentScore
        // passes 90% of the saved best; a best of 1000 shows it above 900. It reads the
        // currentScore field, while the display uses the passed value.
        OnScoreChanged += (newScore) =>
        {
            if(CurrentChallenge == null || !CurrentChallenge.Accepted)
            {
                if (currentScore > saveService.Save.BestScore * 0.9f)
                {
                    UIManager.Instance.GameUI.ShowBestScore();
                }
            }

            UIManager.Instance.GameUI.UpdateScore(newScore);
        };


        // Links the ice logic to its UI widget and to the character's appearance.
        iceManager = GetComponent<IceManager>();
        iceManager.Init(UIManager.Instance.GameUI.IceManager, Fluffy.Appearance);

        // Preloads the waiting-phase pool so that StartGame can switch to it.
        tubesPool.CreateAndLoadPool(pregameGameplay);
    }

    /// <summary>
    /// Called with true only from the challenge-failed retry prompt; RestartGame and other callers
    /// start a fresh round.
    /// </summary>
    public void StartGame(bool retryChallenge=false)
    {
        Kilogger.Debug("GAME MANAGER :: START GAME");
        // Stops any loop or point-counting coroutine left over from the previous round.
        StopAllCoroutines();
        tubesPool.StopPooling();

        // Forces a full garbage collection between rounds.
        System.GC.Collect();
        
        GameCamera.enabled = true;

        this.retryChallenge = retryChallenge;
        // On retry, PickAndLoadChallenge is skipped, so the challenge keeps its Accepted state and
        // is marked started at once.
        if(this.retryChallenge && CurrentChallenge)
        {
            CurrentChallenge.SetChallengeStarted();
        }


        if (OnGameInit != null)
        {
            OnGameInit.Invoke();
        }

        StopAllCoroutines();

        // The character is prepared first; on retry, StartGamePrepareFluffy reads
        // CurrentChallenge, which is still set from the last round.
        StartGamePrepareFluffy();
        StartGameResetScore();

        // On retry the classic pool stays unloaded, because LaunchGameLoop unloaded it when the
        // challenge began.
        if (!retryChallenge)
        {
            tubesPool.CreateAndLoadPool(gameplaySetup);
        }

        // Only this switch resets tubes; the later switches in LaunchGameLoop keep the tubes
        // already spawned.
        SwitchGameplay(pregameGameplay, true);

        tubesPool.StartPooling();



        // Picks the challenge after the waiting-phase pool is active, so the challenge's pool
        // loads alongside it.
        if (!retryChallenge)
        {
            PickAndLoadChallenge();
        }

        // Removing before adding keeps exactly one subscription, even if the last round never
        // unsubscribed.
        goldPooling.OnGoldPopped -= GoldPoped;
        goldPooling.OnGoldPopped += GoldPoped;
        goldPooling.OnGoldCollected -= GoldCollected;
        goldPooling.OnGoldCollected += GoldCollected;


        // StartGamePrepareUI sets this back to true on retry.
        UIManager.Instance.GameUI.SetIsChallenge(false);

        StartGamePrepareUI();

        AudioManager.Instance.CurrentState = AudioManager.GameStates.Game;


        iceManager.ResetIce();

        if (!retryChallenge)
        {
            MissionsAndAchievementsManager.Instance.SetupMission();
            MissionsAndAchievementsManager.Instance.OnGameStart();
        }

        // A fresh payload each round keeps gold counts from carrying over; the skin name is the
        // saved one, even when a random or challenge skin is worn.
        gameEvent = new GameEvent
        {
            fluffyPlayed = saveService.Save.Skin.name
        };

        // Runs last, so the first synced tick sees the reset score and the chosen gameplay.
        StartGameLoop();
    }

    /// <summary>
    /// Gets a possibly null challenge, clears Accepted so the player must accept again, and loads
    /// its pool before unloading the previous one. If the previous and new challenge share gameplay
    /// G1, nothing is unloaded; if the new one uses G2, G1 is unloaded.
    /// </summary>
    private void PickAndLoadChallenge()
    {
        Challenge previousChallenge = CurrentChallenge;

        CurrentChallenge = Services.GetService<ChallengeService>().GetChallenge();

        if (CurrentChallenge)
        {
            CurrentChallenge.Accepted = false;
        }

        // give the challenge set to the pool manager to load data if needed
        if (CurrentChallenge)
        {
            tubesPool.CreateAndLoadPool(CurrentChallenge.Config.gameplay);
        }

    

        // if we already were doing a challenge
        if (previousChallenge)
        {
            // and if the challenge we did is different
            if (CurrentChallenge)
            {
                if (previousChallenge.Config.gameplay != CurrentChallenge.Config.gameplay)
                {
                    tubesPool.Unload(previousChallenge.Config.gameplay);
                }
            }
            // or we are not picking no challenge
            else
            {
                tubesPool.Unload(previousChallenge.Config.gameplay);
            }
        }
    }

    /// <summary>
    /// Resets scale, control and camera, then applies the skin and scale either from the save or,
    /// on retry, from the challenge.
    /// </summary>
    void StartGamePrepareFluffy()
    {
        fluffy.transform.localScale = Vector3.one;
        fluffy.SetControlled();
        fluffyCamera.Enable();
        fluffyCamera.ResetPosition();

        if (!retryChallenge)
        {
            // If we are not doing a challenge, look at save to have proper skin
            if (saveService.Save.Skin.HasAttribute(Attribute.random))
            {
                // A random skin keeps the scale of 1 set above, because the big attribute is not
                // checked on the random pick.
                fluffy.Appearance.SetSkin(DataManager.Instance.Skins.GetRandomSkin(), false, false);
            }
            else
            {
                fluffy.Appearance.SetSkin(saveService.Save.Skin, false, false);
                if (saveService.Save.Skin.HasAttribute(Attribute.big))
                {
                    // Big skins play at 1.5 times normal size.
                    fluffy.transform.localScale = Vector3.one * 1.5f;
                }
                else
                {
                    fluffy.transform.localScale = Vector3.one;
                }
            }

           
        }
        else
        {
            // Without setSkin, the skin worn in the previous round stays on.
            if (CurrentChallenge.Config.setSkin)
            {
                fluffy.Appearance.SetSkin(DataManager.Instance.Skins[CurrentChallenge.Config.challengeSkinId], false, false);
            }
            if (CurrentChallenge.Config.gameplay.changeFluffySize)
            {
                fluffy.transform.localScale = Vector3.one * CurrentChallenge.Config.gameplay.fluffyScale;
            }
            else
            {
                fluffy.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Zeroes score, distance and time. bestScoreBeaten starts true when no best score is saved
    /// yet, so a first game shows no banner during play, but it does get the end popup if it scores
    /// at least 1.
    /// </summary>
    void StartGameResetScore()
    {
        TotalDistance = 0;
        currentScore = 0;
        currentGameTime = 0;
        bestScoreBeaten = saveService.Save.BestScore == 0;
        if (OnScoreChanged != null)
        {
            OnScoreChanged.Invoke(currentScore);
        }
        // Points stay off until StartCountingPointsCoroutine turns them on.
        startAcknowledgePoints = false;
    }

    /// <summary>
    /// A fresh round offers any picked challenge through its HUD button, or shows missions when
    /// there is none. A retry goes straight to the challenge objective panel and challenge scoring
    /// steps.
    /// </summary>
    void StartGamePrepareUI()
    {

        UIManager.Instance.GameUI.WaterEffect.SlideOut();
        UIManager.Instance.ShowGameUI();
        UIManager.Instance.GameUI.HidePauseButton();
        UIManager.Instance.GameUI.EnableHint();

        if (!retryChallenge)
        {
            if (CurrentChallenge != null)
            {
                // show the challenge HUD
                UIManager.Instance.GameUI.ChallengeHUD.Prepare(CurrentChallenge);
                UIManager.Instance.GameUI.ChallengeHUD.Show();
                UIManager.Instance.GameUI.ChallengeHUD.ShowChallengeButton(accepted =>
                {
                    // Accepting hides best-score UI and moves the round into challenge mode
                    // through OnChallengeAccepted.
                    if (accepted)
                    {
                        UIManager.Instance.GameUI.HideBestScore();
                        UIManager.Instance.GameUI.SetIsChallenge(true);
                        OnChallengeAccepted();
                    }
                    else
                    {
                        UIManager.Instance.GameUI.ChallengeHUD.HideChallengesButtonAnim();
                        // Mission UI is shown here only while still waiting; once the character
                        // has moved, StartupLoop shows and hides it.
                        if (IsInStartupLoop)
                        {
                            UIManager.Instance.GameUI.MissionUI.Show();
                        }

                    }
                });
            }
            else
            {
                UIManager.Instance.GameUI.ChallengeHUD.Hide();
                UIManager.Instance.GameUI.MissionUI.Show();
            }
        }
        else
        {
            UIManager.Instance.GameUI.SetIsChallenge(true);
            UIManager.Instance.GameUI.HideBestScore();
            UIManager.Instance.GameUI.ChallengeHUD.Prepare(CurrentChallenge);
            UIManager.Instance.GameUI.ChallengeHUD.Show();
            UIManager.Instance.GameUI.ChallengeHUD.ShowObjectivePanel();

            ScoreStepsManager.Instance.SetChallengeStep();
        }

    }

    /// <summary>
    /// Ends the round. Loop, pooling, gold events, audio, missions, analytics and the rate counter
    /// are handled first. Then challenge listening is ended and the end UIs start. Data is saved
    /// last, and only for non-challenge rounds.
    /// </summary>
    void OnGameLost(ObstacleType obstacleDeath)
    {
        Kilogger.Debug("GAME MANAGER :: ON GAME LOST");

        // If we had multiple deaths, we don't want to take it. We want to be sure it really happend
        if (!Ingame)
        {
            Kilogger.Warn("GAME MANAGER :: DEAD TWICE, NOT SENDING SECOND DEATH");
            return;
        }

        // Put the death detection back to ingame so the fluffy can fall past the end
        Ingame = false;

        // Stops the phase loop and, through StopAllCoroutines, the point-counting coroutine, which
        // currentLoop does not track.
        StopGameLoop();
        StopAllCoroutines();

        // Tube pooling keeps going for clearTubesDelay seconds after death.
        this.DelayInvoke(tubesPool.StopPooling, clearTubesDelay);
        goldPooling.OnGoldCollected -= GoldCollected;
        goldPooling.OnGoldPopped -= GoldPoped;

        AudioManager.Instance.CurrentState = AudioManager.GameStates.End;

        // The cast maps by numeric value, so each ObstacleType value must match the DeathType
        // value with the same number.
        MissionsAndAchievementsManager.Instance.OnDeath((DeathType)obstacleDeath);
        MissionsAndAchievementsManager.Instance.OnGameEnd();

        EndGameSendAnalytics(obstacleDeath);
        EndGameUpdateRatePopup();

        // The ice reset is deferred through DelayInvoke.
        this.DelayInvoke(()=>
        {
            iceManager.ResetIce();

        }, 1);
        
        // Stop listening to the win of the challenge
        if (CurrentChallenge != null && CurrentChallenge.Accepted)
        {
            // Removes the subscription added in StartupLoop.
            CurrentChallenge.OnWin -= OnChallengeWon;
            CurrentChallenge.SetGameOver();
        }

        EndGameShowUIs();

        if (OnGameLostEvent != null) { OnGameLostEvent.Invoke(); }


        // Challenge rounds are not counted as games played and do not store a score.
        if (CurrentChallenge == null || !CurrentChallenge.Accepted)
        {
            this.DelayInvoke(SaveDataEndgame, 0.3f);
        }
    }



    /// <summary>
    /// Counts the game, applies mission progress, stores the score, then saves and logs the result.
    /// </summary>
    void SaveDataEndgame()
    {
        saveService.Save.AddGamePlayed();
        MissionsAndAchievementsManager.Instance.ApplyChanges();
        DataManager.Instance.StoreScore(currentScore);

        saveService.SaveGame((success) =>
        {
            Kilogger.Debug("GAME MANAGER :: ENDGAME SAVE " + success);
        }, true);
    }

    /// <summary>
    /// Hides in-game controls, and outside a challenge may show the best-score popup followed by
    /// the rate prompt. After the water slide-in finishes, it routes to the challenge won or failed
    /// screen or to the end-game UI.
    /// </summary>
    void EndGameShowUIs()
    {
        UIManager.Instance.GameUI.HidePauseButton();
        UIManager.Instance.GameUI.DisableHint();
        UIManager.Instance.GameUI.MissionUI.Hide(0f);
        UIManager.Instance.GameUI.UpdateScore(currentScore);


        if (CurrentChallenge == null || !CurrentChallenge.Accepted)
        {

            // The int cast truncates, so a score of 0.7 gives no popup; the popup is also skipped
            // while the save's FTUE flag is set.
            if (bestScoreBeaten && (int)currentScore > 0 && !saveService.Global.content.FTUE)
            {
                UIManager.Instance.BestScore.Show((int)currentScore, (() =>
                {
                    UIManager.Instance.RateMe.Show();
                }));

            }
        }

        UIManager.Instance.GameUI.ChallengeHUD.HideObjectivePanel();
        UIManager.Instance.GameUI.WaterEffect.SlideIn(() =>
        {
            if (CurrentChallenge && CurrentChallenge.Accepted)
            {
                if (CurrentChallenge.Won)
                {
                    UIManager.Instance.GameUI.ChallengeHUD.ShowChallengeEndWon();
                }
                else
                {
                    // Choosing retry replays the same challenge through StartGame(true); otherwise
                    // the normal end screen follows.
                    UIManager.Instance.GameUI.ChallengeHUD.ShowChallengeEndFailed((retry) =>
                    {
                        if (retry)
                        {
                            StartGame(true);
                        }
                        else
                        {
                            UIManager.Instance.ShowEndGameUI();
                        }
                    });
                }
            }
            else
            {
                UIManager.Instance.ShowEndGameUI();
            }
        }, CurrentChallenge && CurrentChallenge.Accepted);
    }

    // Update the counter, so we can prompt for the rating after X games
    private void EndGameUpdateRatePopup()
    {

        // Starts at 0 when the key is missing; a stored 4 becomes 5.
        int gamesPlayedSinceLastPrompt = 0;
        // We saved a count?
        if (PlayerPrefs.HasKey(GAME_PLAYED_SINCE_LAST_PROMPT))
        {
            // We load it
            gamesPlayedSinceLastPrompt = PlayerPrefs.GetInt(GAME_PLAYED_SINCE_LAST_PROMPT);
        }
        //and save the new value
        gamesPlayedSinceLastPrompt++;
        PlayerPrefs.SetInt(GAME_PLAYED_SINCE_LAST_PROMPT, gamesPlayedSinceLastPrompt);
        // Writes PlayerPrefs out now instead of waiting for the application to quit.
        PlayerPrefs.Save();

    }

    /// <summary>
    /// Completes the round's analytics payload, with the score truncated to int, adds one to the
    /// session's game count, and sends it.
    /// </summary>
    private void EndGameSendAnalytics(ObstacleType obstacleDeath)
    {
        AnalyticsService analyticsService = Services.GetService<AnalyticsService>();
        gameEvent.gameTime = currentGameTime;
        gameEvent.deathType = obstacleDeath.ToString();
        gameEvent.score = (int)currentScore;
        SessionEvent sessionEvent = analyticsService.SessionEvent as SessionEvent;
        sessionEvent.gamesCount++;

        analyticsService.SendEvent(gameEvent);
    }

    /// <summary>
    /// Clears the ended round, then starts a fresh one; with retryChallenge false, a new challenge
    /// is picked.
    /// </summary>
    public void RestartGame()
    {
        UIManager.Instance.GameUI.MissionUI.Hide(0f);
        iceManager.ResetIce();
        goldPooling.OnGoldPopped -= GoldPoped;
        goldPooling.OnGoldCollected -= GoldCollected;
        fluffy.SetIdle();
        tubesPool.StopPooling();
        StartGame();
    }

    /// <summary>
    /// Detaches from gold events and the phase loop before handing over to the application manager.
    /// </summary>
    public void QuitGame() {
        iceManager.ResetIce();
        goldPooling.OnGoldCollected -= GoldCollected;
        goldPooling.OnGoldPopped -= GoldPoped;
        fluffy.SetIdle();
        StopGameLoop();
        ApplicationManager.Instance.QuitGame();
    }

    /// <summary>
    /// With timeScale 0, Time.deltaTime is 0, so UpdatePlayTime adds nothing, and WaitForSeconds in
    /// StartCountingPointsCoroutine stops progressing.
    /// </summary>
    public void Pause()
    {
        Time.timeScale = 0;
        if (OnGamePaused != null)
        {
            OnGamePaused.Invoke();
        }
    }

    /// <summary>
    /// Control is restored before time resumes.
    /// </summary>
    public void UnPause()
    {
        Fluffy.UnPauseControl();
        Time.timeScale = 1;
        if (OnGameResumed != null)
        {
            OnGameResumed.Invoke();
        }
    }



    /// <summary>
    /// Sets Ingame and runs one sync tick, without distance, before replacing any running loop with
    /// StartupLoop.
    /// </summary>
    void StartGameLoop()
    {
        Ingame = true;

        // Update our references to make sure we are synched
        // I mean, cold start we are not synched until the first tick
        UpdatePlayTime();
        UpdateSpeed();
        UpdateScore();

        if (currentLoop != null)
        {
            StopCoroutine(currentLoop);
        }
        currentLoop = StartupLoop();
        StartCoroutine(currentLoop);
    }

    void StopGameLoop()
    {
        StopCoroutine(currentLoop);
    }

    /// <summary>
    /// Waiting phase with startup fog. Each frame it updates distance only, so no score is added.
    /// On the first move it shows the pause button, sets up challenge or mission UI, and launches
    /// the game loop.
    /// </summary>
    IEnumerator StartupLoop()
    {
        IsInStartupLoop = true;

        RenderSettings.fogEndDistance = fogDistanceStartup;

        while (true)
        {
            UpdateDistance();
            // Breaking before the yield lets the rest run in the same frame as the first move.
            if (Fluffy.HasMoved)
            {
                break;
            }

            yield return null;


        }
        IsInStartupLoop = false;

        UIManager.Instance.GameUI.DisableHint();
        UIManager.Instance.GameUI.ShowPauseButton();



        // If we play a challenge..
        if (CurrentChallenge && CurrentChallenge.Accepted)
        {
            // ...Show the score HUD
            UIManager.Instance.GameUI.ChallengeHUD.ObjectivePanelShowScoreOnly();

            // and listen to the challenge events
            CurrentChallenge.OnWin += OnChallengeWon;
        }
        // If not ...
        else
        {
            // ..Remove the challenge button
            UIManager.Instance.GameUI.ChallengeHUD.HideChallengesButtonAnim();
            // .. show the current mission
            UIManager.Instance.GameUI.MissionUI.Show();
            // .. And hide it after 3 sec
            UIManager.Instance.GameUI.MissionUI.Hide(3);
        }

        LaunchGameLoop();

    }



    /// <summary>
    /// Marks the challenge accepted, switches UI and scoring steps to challenge mode, and turns
    /// missions off. It then tweens in the challenge skin and scale; scale goes back to 1 when the
    /// challenge does not set it, undoing a big skin's 1.5.
    /// </summary>
    void OnChallengeAccepted()
    {
        CurrentChallenge.Accepted = true;
        UIManager.Instance.GameUI.ChallengeHUD.ShowObjectivePanel();

        ScoreStepsManager.Instance.SetChallengeStep();
        // Mission off
        MissionsAndAchievementsManager.Instance.UnSetupMission();


        // Change settings depending on the challenge
        if (CurrentChallenge.Config.setSkin)
        {
            ChangeSkinIngame(DataManager.Instance.Skins[CurrentChallenge.Config.challengeSkinId]);
        }
        if (CurrentChallenge.Config.gameplay.changeFluffySize)
        {
            ChangeFluffyScaleIngame(CurrentChallenge.Config.gameplay.fluffyScale);
        }
        else
        {
            ChangeFluffyScaleIngame(1.0f);
        }

        CurrentChallenge.SetChallengeStarted();


    }


    void OnChallengeDeclined()
    {
        
    }

    /// <summary>
    /// Tweens to the new size over 0.5 seconds with an InOutBack ease, then runs the optional
    /// callback.
    /// </summary>
    private void ChangeFluffyScaleIngame(float fluffyScale, Action callback = null)
    {
        Kilogger.Debug("GAME MANAGER :: CHANGE FLUFFY SCALE");
        fluffy.transform.DOScale(fluffyScale, 0.5f).SetEase(Ease.InOutBack).OnComplete(()=>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Updates the gameplay that scoring and speed read, and switches the tube pool to it.
    /// </summary>
    void SwitchGameplay(GameplaySetup setup, bool resetTubes)
    {
        CurrentGameplay = setup;
        tubesPool.SwitchPool(setup, resetTubes);        
    }

    void ChangeSkinIngame(Skin skin, Action callback = null)
    {
        fluffy.Appearance.ChangeSkin(skin, callback);
    }



    /// <summary>
    /// Picks challenge or classic gameplay and unloads the other's pool. It enlarges the tube
    /// buffer, starts the delayed point counter and GameLoop, and animates fog and field of view.
    /// </summary>
    void LaunchGameLoop()
    {

        if (CurrentChallenge && CurrentChallenge.Accepted)
        {
            Kilogger.Debug("GAME MANAGER :: STARTING CHALLENGE GAMEPLAY " + CurrentChallenge.Config.name);
            SwitchGameplay(CurrentChallenge.Config.gameplay, false);
            // Unloading the classic pool here is why a retry in StartGame does not load it again.
            tubesPool.Unload(gameplaySetup);

            CurrentChallenge.SetGameStarted();
        }
        else 
        {
            Kilogger.Debug("GAME MANAGER :: STARTING CLASSIC GAMEPLAY");
            SwitchGameplay(gameplaySetup, false);

            if (CurrentChallenge != null)
            {
                // A challenge that was offered but not accepted has its pool dropped.
                tubesPool.Unload(CurrentChallenge.Config.gameplay);
            }
        }

        tubesPool.IncreaseBufferToIngame();

        if (currentLoop != null)
        {
            StopCoroutine(currentLoop);
        }

        // Launch delayed count to avoid spawn point
        StartCoroutine(StartCountingPointsCoroutine());

        currentLoop = GameLoop();
        StartCoroutine(currentLoop);

        // reset the fog speed
        DOTween.To(() => RenderSettings.fogEndDistance, (float v) => RenderSettings.fogEndDistance = v, fogDistanceGame, fogAnimationTime);
        fluffyCamera.FovTo(100f, 1.4f);
    }



    IEnumerator StartCountingPointsCoroutine()
    {
        // Waits in scaled time, so pausing lengthens the wait.
        yield return new WaitForSeconds(startGameDelay);
        startAcknowledgePoints = true;
        MissionsAndAchievementsManager.Instance.StartAcknowlegdeProgression();
    }

    // Game loop handling
    // ==================================================================
    private IEnumerator GameLoop()
    {
        // Speed is updated before score, so the acceleration curve reads the score from the
        // previous frame.
        while (true)
        {
            // Update references
            UpdateDistance();
            UpdatePlayTime();
            // This update the speed of the fluffy and the background
            UpdateSpeed();
            // This update the current score based on travel
            UpdateScore();
            // Loop function each frame
            yield return null;
        }
    }

    /// <summary>
    /// Adds pointsPerMeter times the fall delta: 2 points per meter and a 0.5 m fall give 1 point.
    /// The total goes to the challenge or to missions. Outside a challenge, the best-score banner
    /// shows once per round, on the first frame the score passes the saved best.
    /// </summary>
    void UpdateScore()
    {
        if (startAcknowledgePoints)
        {
            float scoreAdded = CurrentGameplay.pointsPerMeter * fluffy.FallDeltaPosition.magnitude;
            currentScore += scoreAdded;

            if (CurrentChallenge && CurrentChallenge.Accepted)
            {
                CurrentChallenge.UpdateScore(currentScore);
            }
            else
            {

                MissionsAndAchievementsManager.Instance.OnPointScored(scoreAdded);
                MissionsAndAchievementsManager.Instance.OnBestScore(currentScore);
                MissionsAndAchievementsManager.Instance.OnDistanceFall(fluffy.FallDeltaPosition.magnitude);

                if (currentScore > saveService.Save.BestScore && !bestScoreBeaten)
                {
                    UIManager.Instance.GameUI.DisplayBestScoreBanner((int)currentScore);
                    bestScoreBeaten = true;
                }
            }

            if (OnScoreChanged != null)
            {
                OnScoreChanged.Invoke(currentScore);
            }
        }
    }

    void UpdatePlayTime()
    {
        // Scaled delta time, so paused frames add nothing.
        currentGameTime += Time.deltaTime;
    }

    void UpdateDistance()
    {
        if (CurrentChallenge && CurrentChallenge.Accepted)
        {
            // Challenges get position deltas every frame, including waiting frames once accepted.
            CurrentChallenge.UpdatePosition(fluffy.DeltaPosition, fluffy.FallDeltaPosition, fluffy.HorizontalDeltaPosition);
        }

        TotalDistance = -fluffy.transform.position.y;
    }

    void UpdateSpeed()
    {
        UpdateFallSpeed();
    }

    /// <summary>
    /// Evaluates the acceleration curve at the current score, then scales it by the worn skin's
    /// early-game modifier. With earlyGameLimit 100, a multiplier of 0.5 and a score of 50,
    /// Lerp(0.5, 1, 0.5) gives 0.75 times the speed; from a score of 100 on, the speed is
    /// unchanged.
    /// </summary>
    void UpdateFallSpeed()
    {
        float currentFallSpeed = CurrentGameplay.acceleration.Evaluate(currentScore);

        // Checks the skin actually worn, such as a random or challenge skin; the gold code checks
        // the saved skin. earlySpeedDown applies in challenges too, but earlySpeedUp does not.
        if (fluffy.Appearance.Skin.HasAttribute(Attribute.earlySpeedDown))
        {
            if (currentScore < DataManager.Instance.Skins.earlyGameLimit)
            {
                currentFallSpeed *= Mathf.Lerp(DataManager.Instance.Skins.earlySpeedDownMultiplier, 1.0f, currentScore / DataManager.Instance.Skins.earlyGameLimit);
            }
        }
        else
        if (fluffy.Appearance.Skin.HasAttribute(Attribute.earlySpeedUp))
        {
            if (!IsInChallenge)
            {
                if (currentScore < DataManager.Instance.Skins.earlyGameLimit)
                {
                    currentFallSpeed *= Mathf.Lerp(DataManager.Instance.Skins.earlySpeedUpMultiplier, 1.0f, currentScore / DataManager.Instance.Skins.earlyGameLimit);
                }
            }

        }

        fluffy.SetFallSpeed(currentFallSpeed);
    }

    /// <summary>
    /// A goldValueUp skin counts one pickup as goldValueMultiplier golds, so 3 gives three; a
    /// multiplier of 0 or less adds none.
    /// </summary>
    void GoldCollected()
    {
        if (saveService.Save.HasSkinAttribute(Attribute.goldValueUp))
        {
            for (var i = 0; i < DataManager.Instance.Skins.goldValueMultiplier; i++)
            {
                OneGoldCollected();
            }
        }
        else
        {
            OneGoldCollected();
        }
    }

    /// <summary>
    /// A single gold goes to analytics, the HUD, the save and missions.
    /// </summary>
    void OneGoldCollected()
    {
        gameEvent.goldCollected += 1;
        UIManager.Instance.GameUI.AddOneGold();
        saveService.Save.AddOneGold();
        MissionsAndAchievementsManager.Instance.OnGatherGold();
    }

    void GoldPoped()
    {
        gameEvent.goldPopped += 1;
    }

    void OnIceCollision()
    {
        iceManager.AddIce();
    }

    /// <summary>
    /// A win freezes the character, then ends the round through OnGameLost, where it is recorded as
    /// an Obstacle death.
    /// </summary>
    void OnChallengeWon()
    {
        fluffy.SetIdle();
        this.DelayInvoke(() =>
        {
            OnGameLost(ObstacleType.Obstacle);
        }, 1.0f);
    }

    /// <summary>
    /// Drops the win subscription so the challenge does not call back into a destroyed manager.
    /// </summary>
    private void OnDestroy()
    {
        if(CurrentChallenge)
        {
            CurrentChallenge.OnWin -= OnChallengeWon;
        }
    }
}
}
