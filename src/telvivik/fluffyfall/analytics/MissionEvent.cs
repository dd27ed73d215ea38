/*
 * Analytics event keyed "Mission" that reports a mission's type, frame and integer objective, plus
 * the completed flag under the key "Completed or skipped". Values rebuilds this four-entry
 * dictionary every time it is read, so it always reflects the current field values.
 */
using quarefen.services.analytics;
using System.Collections.Generic;

namespace telvivik.fluffyfall.analytics
{
    public class MissionEvent : AnalyticsCustomEvent
    {
        public override string EventKey { get { return "Mission"; } }

        const string MISSION_TYPE = "Mission type";
        public string missionType;
        const string MISSION_FRAME = "Mission frame";
        public string missionFrame;
        const string MISSION_OBJECTIVE = "Mission objective";
        public int missionObjective;
        const string COMPLETE = "Completed or skipped";
        public bool completed;

        public override Dictionary<string, object> Values
        {
            get
            {
                var values = new Dictionary<string, object>();
                values.Add(MISSION_TYPE, missionType);
                values.Add(MISSION_FRAME, missionFrame);
                values.Add(MISSION_OBJECTIVE, missionObjective);
                values.Add(COMPLETE, completed);
                return values;
            }
        }
    }
}
