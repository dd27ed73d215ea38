/*
 * Analytics event keyed "Game" that sums up one run: play time, score, how the player died, which
 * fluffy was played, gold collected and gold popped. Values copies the six fields into a fresh
 * dictionary on each read. gameTime goes in as a float, the counters as ints, and the two string
 * fields go in as null if they were never set.
 */
using quarefen.services.analytics;
using System.Collections.Generic;

namespace telvivik.fluffyfall.analytics
{
    public class GameEvent : AnalyticsCustomEvent
    {
        public override string EventKey { get { return "Game"; } }

        const string TIME = "Time";
        public float gameTime;
        const string SCORE = "Score";
        public int score;
        const string DEATH = "Death type";
        public string deathType;
        const string FLUFFY = "Fluffy";
        public string fluffyPlayed;
        const string GOLD = "Gold collected";
        public int goldCollected;
        const string GOLD_POPPED = "Gold popped";
        public int goldPopped;

        public override Dictionary<string, object> Values
        {
            get
            {
                var values = new Dictionary<string, object>();
                values.Add(TIME, gameTime);
                values.Add(SCORE, score);
                values.Add(DEATH, deathType);
                values.Add(FLUFFY, fluffyPlayed);
                values.Add(GOLD, goldCollected);
                values.Add(GOLD_POPPED, goldPopped);
                return values;
            }
        }
    }
}
