/*
 * Builds the challenge list from settings and saves at init, and hands out the challenge to play.
 * The first challenge is returned until its save marks it completed; after that a daily rotation
 * picks one by the days since a remotely configured start date. Each request also refreshes the
 * save's life count and resets step progress on a new day, so GetChallenge itself changes save
 * state.
 */
using System;

namespace telvivik.fluffyfall.services
{
    using quarefen.core;
    using telvivik.fluffyfall.analytics;
    using telvivik.fluffyfall.challenges;
    using telvivik.fluffyfall.achievements;
    using telvivik.fluffyfall.services.save;
    using telvivik.fluffyfall.services.save.v1_0_13;
    using telvivik.fluffyfall.skins;
    using System.Linq;
    using quarefen.core.remote;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class ChallengeService : Service<ChallengeServiceData>
    {
        #region ATTRIBUTES

        public ChallengeEvent ChallengeEvent { get; set; }

        private SaveService saveService;

        Queue<Challenge> lastChallenges = new Queue<Challenge>();

        #endregion

        #region METHODS

        #region PUBLIC

        /// <summary>
        /// Each Challenge pairs a config with its save entry, looked up by config id, and gets the
        /// remote life-restore delay in minutes. The first challenge is kept apart from the ordered
        /// list that the rotation indexes.
        /// </summary>
        protected override void DoInit()
        {
            saveService = Services.GetService<SaveService>();
            challenges = new Challenges();
            challenges.firstChallenge = new Challenge(settings.challengesConfig.firstChallenge, saveService.Save.GetChallengeSave(settings.challengesConfig.firstChallenge.id));
            challenges.firstChallenge.TimeToRestoreLifes = TimeSpan.FromMinutes(settings.RestoreLifesDelay);
            IOrderedEnumerable<ChallengeConfig> challengesEnumerable = settings.challengesConfig.challenges.OrderBy(c => c.order);
            foreach (ChallengeConfig config in challengesEnumerable)
            {
                Challenge c = new Challenge(config, saveService.Save.GetChallengeSave(config.id));
                c.TimeToRestoreLifes = TimeSpan.FromMinutes(settings.RestoreLifesDelay);
                this.challenges.Add(c);
            }
        }

        public Challenges challenges { get; private set; }

        public Challenge GetChallenge()
        {
            Kilogger.Info("CHALLENGES SERVICE :: GET CHALLENGE");
            Save save = saveService.Save;

            // Below the games threshold no challenge is offered and the save is left untouched.
            if (save.GamesCount < settings.minTotalGamesToStartChallenges)
            {
                return null;
            }

            Challenge challengeToReturn = challenges.firstChallenge.Save.completed ? GetTodayChallenge() : challenges.firstChallenge;

            // The event is created once and keeps the name of the first challenge returned.
            if (ChallengeEvent == null)
            {
                ChallengeEvent = new ChallengeEvent()
                {
                    challengeName = challengeToReturn.Config.name
                };
            }

            // On a new calendar day, lives reset and the returned challenge restarts at step 0.
            // Stamping LastChallengeDatetime here also makes the delay check below see no elapsed
            // time.
            if (save.LastChallengeDatetime.Date != DateTime.Now.Date)
            {
                save.ChallengeRemainingLifes = settings.StartNumberOfLifeForChallenge;
                save.LastChallengeDatetime = DateTime.Now;
                challengeToReturn.Save.currentStep = 0;
            }

            // On the same day, lives refill after more than RestoreLifesDelay minutes: with a
            // 30-minute delay, a stamp at 10:00 and a call at 10:45 resets lives and restamps
            // 10:45.
            if (DateTime.Now - save.LastChallengeDatetime > TimeSpan.FromMinutes(settings.RestoreLifesDelay))
            {
                save.ChallengeRemainingLifes = settings.StartNumberOfLifeForChallenge;
                save.LastChallengeDatetime = DateTime.Now;
            }

            return challengeToReturn;
        }

        private Challenge GetTodayChallenge()
        {
            ChallengesRemoteData challengeRemoteData = RemoteModels.GetRemoteModel<ChallengesRemoteData>();
            DateTime challengeStartDate;
            // A failed parse leaves DateTime.MinValue in challengeStartDate.
            DateTime.TryParseExact(challengeRemoteData.ChallengeStartDate, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out challengeStartDate);
            int daysFromStart = (DateTime.Now.Date - challengeStartDate).Days;

            // In debug builds the configured day count replaces the computed one.
            if (Debug.isDebugBuild)
            {
                daysFromStart = settings.debugNumberOfDaysSinceStart;
            }

            // Day counts cycle through the list: 9 days with 4 challenges picks index 1.
            Challenge challenge = challenges[daysFromStart % challenges.Count];
            return challenge;
        }

        private Challenge GetChallenge(string challengeId)
        {
            // The first challenge is checked before the list because it is stored apart from it.
            if(challenges.firstChallenge.Id == challengeId)
            {
                return challenges.firstChallenge;
            }
            return challenges.Find(c => c.Id == challengeId);
        }
        #endregion

        #region PRIVATE
        private int gamesCountAtLastChallenge;
        private int challengesSinceUncomplete;

        #endregion

        #endregion
    }
}
