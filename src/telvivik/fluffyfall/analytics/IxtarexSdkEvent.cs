/*
 * Analytics event keyed "Ixtarex Sdk" that reports whether SDK initialisation succeeded. It sends
 * a single boolean under "Sdk init" in a dictionary rebuilt on each Values read.
 */
using quarefen.services.analytics;
using System.Collections.Generic;

namespace telvivik.fluffyfall.analytics
{
    public class IxtarexSdkEvent : AnalyticsCustomEvent
    {
        public override string EventKey { get { return "Ixtarex Sdk"; } }

        const string SDK_INIT = "Sdk init";
        public bool success;

        public override Dictionary<string, object> Values
        {
            get
            {
                var values = new Dictionary<string, object>();
                values.Add(SDK_INIT, success);
                return values;
            }
        }
    }
}
