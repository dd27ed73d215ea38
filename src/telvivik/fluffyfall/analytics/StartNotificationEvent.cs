/*
 * Analytics event keyed "Notification" that carries one string, the notification type, under
 * "Notification type". Values wraps it in a new single-entry dictionary on each read.
 */
using quarefen.services.analytics;
using System.Collections.Generic;

namespace telvivik.fluffyfall.analytics
{
    public class StartNotificationEvent : AnalyticsCustomEvent
    {
        public override string EventKey { get { return "Notification"; } }

        const string NOTIFICATIONTYPE = "Notification type";
        public string notificationType;

        public override Dictionary<string, object> Values
        {
            get
            {
                var values = new Dictionary<string, object>();
                values.Add(NOTIFICATIONTYPE, notificationType);
                return values;
            }
        }
    }
}
