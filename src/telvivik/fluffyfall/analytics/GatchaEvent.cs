/*
 * Analytics event keyed "Gatcha" that describes one draw: whether it was free, the first fluffy
 * with its shiny and new flags, whether a reroll happened, and the second fluffy with the same two
 * flags. Values packs all eight fields into a new dictionary on each read.
 */
using quarefen.services.analytics;
using System.Collections.Generic;

namespace telvivik.fluffyfall.analytics
{
    public class GatchaEvent : AnalyticsCustomEvent
    {
        public override string EventKey { get { return "Gatcha"; } }

        const string FREE_GACTHA = "Free gatcha";
        public bool isFree;
        const string FIRST_FLUFFY = "First fluffy";
        public string firstFluffy;
        const string FIRST_FLUFFY_SHINY = "First fluffy is shiny";
        public bool firstIsShiny;
        const string FIRST_IS_NEW = "First fluffy is new";
        public bool firstFluffyNew;
        const string REROLL = "Reroll";
        public bool reroll;
        /// <summary>
        /// The second-fluffy fields are reported even when reroll is false. On a fresh instance
        /// they then hold null and false unless the caller set them.
        /// </summary>
        const string SECOND_FLUFFY = "Second fluffy";
        public string secondFluffy;
        const string SECOND_FLUFFY_IS_NEW = "Second fluffy is new";
        public bool secondFluffyNew;
        const string SECOND_FLUFFY_IS_SHINY = "Second fluffy is shiny";
        public bool secondFluffyShiny;

        public override Dictionary<string, object> Values
        {
            get
            {
                var values = new Dictionary<string, object>();
                values.Add(FREE_GACTHA, isFree);
                values.Add(FIRST_FLUFFY, firstFluffy);
                values.Add(FIRST_FLUFFY_SHINY, firstIsShiny);
                values.Add(FIRST_IS_NEW, firstFluffyNew);
                values.Add(REROLL, reroll);
                values.Add(SECOND_FLUFFY, secondFluffy);
                values.Add(SECOND_FLUFFY_IS_SHINY, secondFluffyShiny);
                values.Add(SECOND_FLUFFY_IS_NEW, secondFluffyNew);
                return values;
            }
        }
    }
}
