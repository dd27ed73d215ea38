/*
 * Analytics event keyed "Challenge" that pairs a challenge name with five counters: button
 * displays, tries, first-step tries, ads and successes. Challenge.SetChallengeStarted increments
 * the try counters on the instance that ChallengeService exposes, and Values then copies all six
 * fields into a new dictionary.
 */
using quarefen.services.analytics;
using System.Collections.Generic;

namespace telvivik.fluffyfall.analytics
{
    public class ChallengeEvent : AnalyticsCustomEvent
    {
        public override string EventKey { get { return "Challenge"; } }

        const string CHALLENGE_NAME = "Name";
        public string challengeName;
        const string NUMBER_OF_BUTTON_SHOW = "Button display";
        public int buttonShows;
        const string NUMBER_OF_TRIES = "tries count";
        public int triesCount;
        /// <summary>
        /// Challenge.SetChallengeStarted raises this together with triesCount, but only when the
        /// try starts on step 0.
        /// </summary>
        const string NUMBER_OF_TRIES_FIRST_STEP = "first step tries count";
        public int firstStepTriesCount;
        const string NUMBER_OF_ADS = "ads count";
        public int adsCount;
        const string NUMBER_OF_SUCCESS = "success count";
        public int successCount;

        public override Dictionary<string, object> Values
        {
            get
            {
                var values = new Dictionary<string, object>();
                values.Add(CHALLENGE_NAME, challengeName);
                values.Add(NUMBER_OF_BUTTON_SHOW, buttonShows);
                values.Add(NUMBER_OF_TRIES_FIRST_STEP, firstStepTriesCount);
                values.Add(NUMBER_OF_TRIES, triesCount);
                values.Add(NUMBER_OF_ADS, adsCount);
                values.Add(NUMBER_OF_SUCCESS, successCount);
                return values;
            }
        }
    }
}
