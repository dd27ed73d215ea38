/*
 * Base for an analytics event that supplies a key and a parameter dictionary. It has helpers for
 * formatting values and for merging a header event's parameters with its own.
 */
using System.Collections.Generic;
using System;

namespace quarefen.services.analytics
{

    public abstract class AnalyticsCustomEvent
    {

        protected AnalyticsCustomEvent()
        {
        }

        public abstract string EventKey { get; }
        public abstract Dictionary<string, object> Values { get; }

        protected string FormatStringForFirebase(string s)
        {
            return s.Replace(' ', '_');
        }

        protected string BoolToString(bool b)
        {
            return b ? "true" : "false";
        }

        /// <summary>
        /// Lets an event reference be tested as a condition, so !ae is true for null.
        /// </summary>
        public static implicit operator bool(AnalyticsCustomEvent ae)
        {
            return ae != null;
        }

        public Dictionary<string, object> ValuesWithHeader(AnalyticsCustomEvent header)
        {

            if (!!header)
            {
                var dict = header.Values;
                foreach (var item in Values)
                {
                    // Dictionary.Add throws if the event repeats a key the header's dictionary
                    // already holds.
                    dict.Add(item.Key, item.Value);
                }
                return dict;
            }

            return Values;
        }

        public virtual void UpdateEvent() { }
    }
}
