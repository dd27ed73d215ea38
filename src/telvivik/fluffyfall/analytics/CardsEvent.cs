/*
 * Analytics event keyed "Cards" that reports only the gold won. Values packs it into a new
 * one-entry dictionary under "Gold won" each time it is read.
 */
using quarefen.services.analytics;
using System.Collections.Generic;

namespace telvivik.fluffyfall.analytics
{
    public class CardsEvent : AnalyticsCustomEvent
    {
        public override string EventKey { get { return "Cards"; } }

        const string GOLD = "Gold won";
        public int goldWon;

        public override Dictionary<string, object> Values
        {
            get
            {
                var values = new Dictionary<string, object>();
                values.Add(GOLD, goldWon);
                return values;
            }
        }
    }
}
