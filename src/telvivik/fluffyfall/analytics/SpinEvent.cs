/*
 * Analytics event keyed "Spin" with the same three payload keys as CalendarEvent: reward type,
 * gold won and whether the reward was doubled. Values builds a fresh dictionary from those fields
 * on every read.
 */
using quarefen.services.analytics;
using System.Collections.Generic;

namespace telvivik.fluffyfall.analytics
{
    public class SpinEvent : AnalyticsCustomEvent
    {
        public override string EventKey { get { return "Spin"; } }

        const string REWARD = "Reward type";
        public string rewardType;
        const string GOLD = "Gold won";
        public int goldWon;
        const string DOUBLED = "Doubled";
        public bool doubled;

        public override Dictionary<string, object> Values
        {
            get
            {
                var values = new Dictionary<string, object>();
                values.Add(REWARD, rewardType);
                values.Add(GOLD, goldWon);
                values.Add(DOUBLED, doubled);
                return values;
            }
        }
    }
}
