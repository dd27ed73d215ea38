/*
 * Runtime challenge model that pairs a static ChallengeConfig with its saved ChallengeSave, while
 * lives and the last try time live in the shared SaveService save. A run goes through
 * SetChallengeStarted (spends a life, counts the try, fixes the objective), then SetGameStarted,
 * repeated UpdatePosition and UpdateScore calls, and finally SetGameOver. The first score above
 * the objective marks a win, advances the saved step and raises OnWin. The config's gameplay
 * addons are notified at game start, on each update and at game over.
 */
using System;
using quarefen.core;
using quarefen.services.analytics;
using telvivik.fluffyfall.challenges;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.services;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;
using UnityEngine;

namespace telvivik.fluffyfall.services
{
    public class Challenges : ListModel<Challenge> {
        public Challenge firstChallenge;
    }

    /// <summary>
    /// Persisted per-challenge progress. currentStep indexes Config.objectives and is clamped
    /// wherever it is read or advanced.
    /// </summary>
    [Serializable]
    public class ChallengeSave
    {
        public string id;
        public bool completed;
        public int bestScore;
        public int currentStep;
    }

    public class Challenge : Model
    {
        private float currentScore;

        public Challenge() { }

        public Challenge( ChallengeConfig config, ChallengeSave save ) {
            Save = save;
            Config = config;
        }

        public string Id {
            get { return Config.id; }
        }

        public ChallengeConfig Config {
            get; private set;
        }

        public ChallengeSave Save {
            get; private set;
        }

        public int Objective {
            // With three objectives, a saved step of 5 reads objectives[2], so steps past the end
            // repeat the last objective.
            get { return Config.objectives[Mathf.Clamp( Save.currentStep,0, Config.objectives.Length - 1 )]; }
        }

        public Skin RewardedSkin {
            get {
                if (Config.rewardAFluffy)
                    return DataManager.Instance.Skins.GetSkin( Config.fluffyRewardGUID );

                return null;
              }
        }

        public event Action OnWin;
        public event Action<float> OnScoreUpdated;

        public TimeSpan TimeToRestoreLifes { get; set; }
        /// <summary>
        /// Minutes until the next try, kept at least 1 and at most the whole restore delay.
        /// </summary>
        public int TimeToNextTry {
            get {
                var saveService = Services.GetService<SaveService>();
                // Example with a 60-minute delay: a try 45 minutes ago gives 15, and a try 90
                // minutes ago gives -30, which is raised to 1. A fractional 14.7 truncates to 14
                // before clamping.
                var nextTry = TimeToRestoreLifes -
                          ( DateTime.Now - saveService.Save.LastChallengeDatetime );
                return Mathf.Clamp( (int)nextTry.TotalMinutes, 1, (int)TimeToRestoreLifes.TotalMinutes );
            }
        }

        void SetChallengeComplete() {
            Save.completed = true;
            // The step stops at the last objective, so completing the final step again leaves it
            // there.
            Save.currentStep = Mathf.Clamp( Save.currentStep + 1, 0, Config.objectives.Length-1 );
        }

        public bool Accepted { get; set; }
        /// <summary>
        /// Lives come from the shared save rather than ChallengeSave, so every challenge reads and
        /// spends the same count.
        /// </summary>
        public int RemainingLifes {
            get { return Services.GetService<SaveService>().Save.ChallengeRemainingLifes; }
            set { Services.GetService<SaveService>().Save.ChallengeRemainingLifes = value; }
        }

        public DateTime LastChallengeDateTime {
            get { return Services.GetService<SaveService>().Save.LastChallengeDatetime; }
            set { Services.GetService<SaveService>().Save.LastChallengeDatetime = value; }
        }

        public bool Won {
            get; private set;
        }

        /// <summary>
        /// Captured at start so the win threshold stays fixed for the run, even after a win
        /// advances currentStep and changes Objective.
        /// </summary>
        public int CurrentObjective {
            get; private set;
        }

        public void SetChallengeStarted() {
            Won = false;

            var saveService = Services.GetService<SaveService>();

            // The retryChallengeForFree skin attribute leaves the life count unchanged. Without
            // it, each start spends one life.
            var canKeepSameLifes = saveService.Save.HasSkinAttribute( telvivik.fluffyfall.skins.Attribute.retryChallengeForFree );
            if ( !canKeepSameLifes )
                RemainingLifes--;

            var analytics = Services.GetService<ChallengeService>().ChallengeEvent;
            if ( analytics != null ) {
                analytics.triesCount++;
                if ( Save.currentStep == 0 )
                    analytics.firstStepTriesCount++;
            }

            LastChallengeDateTime = DateTime.Now;

            currentScore = 0;
            CurrentObjective = Objective;
        }

        public void SetGameStarted() {
            Config.gameplayAddons.ForEach( ( gpa ) => gpa.OnGameStart() );
        }

        public void UpdatePosition(Vector3 deltaPosition, Vector3 fallDelta, Vector3 horizontalDelta) {
            Config.gameplayAddons.ForEach( ( gpa ) => gpa.OnPositionUpdate( deltaPosition, fallDelta, horizontalDelta ) );
        }

        public void UpdateScore( float score ) {
            currentScore = score;

            // The best score is stored floored, so 12.9 saves as 12. The comparison uses the raw
            // float, so a later 12.5 still passes it and rewrites the stored 12.
            if (currentScore > Save.bestScore) {
                Save.bestScore = Mathf.FloorToInt( currentScore );
            }

            // The comparison is strictly greater: with an objective of 100, a score of exactly 100
            // does not win. The Won guard makes the win fire only once per run.
            if(currentScore > CurrentObjective && !Won) {
                Won = true;
                SetChallengeComplete();

                if (OnWin != null)
                    OnWin();
            }

            // After a win, listeners of OnScoreUpdated see the score held at the objective, while
            // the addons below still receive the raw score.
            if (Won)
                currentScore = CurrentObjective;

            if (OnScoreUpdated != null)
                OnScoreUpdated( currentScore );
            Config.gameplayAddons.ForEach( ( gpa ) => gpa.OnScoreUpdate( score ) );
        }

        public void SetGameOver() {
            Config.gameplayAddons.ForEach( ( gpa ) => gpa.OnGameEnded() );
        }
    }
}
