/*
 * Analytics event reporting one achievement. The constant "Achievement" is both the event key and
 * the only payload key, and it is paired with the achievement field's value.
 */
using quarefen.services.analytics;
using System.Collections.Generic;

namespace telvivik.fluffyfall.analytics
{
    public class AchievementEvent : AnalyticsCustomEvent
    {
        public override string EventKey { get { return ACHIEVEMENT; } }

        const string ACHIEVEMENT = "Achievement";
        public string achievement;

        public override Dictionary<string, object> Values
        {
            get
            {
                var values = new Dictionary<string, object>();
                values.Add(ACHIEVEMENT, achievement);
                return values;
            }
        }
    }
}
