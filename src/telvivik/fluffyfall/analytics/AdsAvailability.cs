/*
 * Analytics event keyed "Ad availability" that carries two integer counters. Each read of Values
 * builds a new dictionary holding availabilityOk and availabilityKo under their own keys, so
 * callers set both fields before reading it.
 */
using quarefen.services.analytics;
using System.Collections.Generic;

namespace telvivik.fluffyfall.analytics
{
    public class AdsAvailability : AnalyticsCustomEvent
    {
        public override string EventKey => "Ad availability";

        const string AVAILABILITY_OK = "Ad ok";
        const string AVAILABILITY_KO = "Ad ko";
        public int availabilityOk;
        public int availabilityKo;

        public override Dictionary<string, object> Values
        {
            get
            {
                var values = new Dictionary<string, object>();
                values.Add(AVAILABILITY_OK, availabilityOk);
                values.Add(AVAILABILITY_KO, availabilityKo);
                return values;
            }
        }
    }
}
