/*
 * Base for analytics events that expose a key and their data as both a dictionary and a Firebase
 * Parameter array; the header methods merge another event's data ahead of this event's.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;

namespace quarefen.services.analytics
{
    public abstract class AnalyticsEvent
    {
        public abstract string EventKey { get; }
        public abstract Dictionary<string, object> Values { get; }
        public abstract Parameter[] Parameters { get; }

        protected AnalyticsEvent()
        {

        }

        protected string FormatStringForFirebase(string s)
        {
            // Only spaces change, so "level up" becomes "level_up".
            return s.Replace(' ', '_');
        }

        protected string BoolToString(bool b)
        {
            return b ? "true" : "false";
        }

        /// <summary>
        /// Lets if(header) stand for a null check.
        /// </summary>
        public static implicit operator bool(AnalyticsEvent ae)
        {
            return ae != null;
        }

        public Dictionary<string,object> ValuesWithHeader(AnalyticsEvent header)
        {
            if(header)
            {
                var h = header.Values;
                foreach(var kvp in Values)
                {
                    // Add throws if this event repeats a key the header already holds.
                    h.Add(kvp.Key, kvp.Value);
                }

                return h;
            }
            else
            {
                return Values;
            }
        }

        public Parameter[] ParametersWithHeader(AnalyticsEvent header)
        {
            if(header)
            {   
                // Header parameters come first; duplicate names are kept, not merged.
                return header.Parameters.Concat(Parameters).ToArray();
            }
            else
            {
                return Parameters;
            }
        }
    }
}
