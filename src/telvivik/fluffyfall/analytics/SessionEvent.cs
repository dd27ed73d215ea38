/*
 * Analytics event keyed "Session" that sums up a play session: duration, games played, gold won,
 * spent and remaining, new fluffies and shinys, gatcha launches, missions completed and ads
 * watched. Values copies all ten fields into a new dictionary on each read, with time as a float
 * and the rest as ints.
 */
using quarefen.services.analytics;
using System.Collections.Generic;
using UnityEngine;

namespace telvivik.fluffyfall.analytics
{
    public class SessionEvent : AnalyticsCustomEvent
    {
        public override string EventKey { get { return "Session"; } }

        const string TIME = "Session time";
        public float time;
        const string GAMES = "Number of games played";
        public int gamesCount;
        /// <summary>
        /// The same "Gold won" key also appears in CalendarEvent, CardsEvent and SpinEvent. Keys
        /// only need to be unique within one event, because Dictionary.Add throws on a repeated
        /// key.
        /// </summary>
        const string GOLD_WON = "Gold won";
        public int goldWon;
        const string GOLD_SPENT = "Gold spent";
        public int goldSpent;
        const string GOLD_REMAINING = "Gold remaining";
        public int goldRemaining;
        const string NEW_FLUFFIES = "New fluffies won";
        public int newFluffiesCount;
        const string NEW_SHINYS = "New shinys won";
        public int newShinysCount;
        const string GATCHA = "Gatcha launched";
        public int gatchaCount;
        const string MISSIONS = "Missions completed";
        public int missionsCount;
        const string ADS = "Ads Watched";
        public int adsCount;

        public override Dictionary<string, object> Values
        {
            get
            {
                var values = new Dictionary<string, object>();
                values.Add(TIME, time);
                values.Add(GAMES, gamesCount);
                values.Add(GOLD_WON, goldWon);
                values.Add(GOLD_SPENT, goldSpent);
                values.Add(GOLD_REMAINING, goldRemaining);
                values.Add(NEW_FLUFFIES, newFluffiesCount);
                values.Add(NEW_SHINYS, newShinysCount);
                values.Add(GATCHA, gatchaCount);
                values.Add(MISSIONS, missionsCount);
                values.Add(ADS, adsCount);
                return values;
            }
        }
    }
}
