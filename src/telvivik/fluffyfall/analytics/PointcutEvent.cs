/*
 * Analytics event whose key "Pointcut" also serves as the payload key for the pointcut name. Two
 * flags travel with it: whether it triggered and whether the video was skipped. Values returns a
 * new three-entry dictionary on each read.
 */
using quarefen.services.analytics;
using System.Collections.Generic;

namespace telvivik.fluffyfall.analytics
{
    public class PointcutEvent : AnalyticsCustomEvent
    {
        public override string EventKey { get { return POINTCUT; } }

        const string POINTCUT = "Pointcut";
        public string pointcut;
        const string TRIGGERED = "Triggered";
        public bool triggered;
        const string SKIPPED = "Video skipped";
        public bool skipped;

        public override Dictionary<string, object> Values
        {
            get
            {
                var values = new Dictionary<string, object>();
                values.Add(POINTCUT, pointcut);
                values.Add(TRIGGERED, triggered);
                values.Add(SKIPPED, skipped);
                return values;
            }
        }
    }
}
