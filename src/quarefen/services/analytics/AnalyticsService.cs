using quarefen.core;
using quarefen.services.remote;
using UnityEngine;
using UnityEngine.Analytics;

namespace quarefen.services.analytics
{
    /// <summary>
    /// Sends each event to every provider whose flag is on in settings.
    /// </summary>
    public class AnalyticsService : Service<AnalyticsServiceData>
    {
        /// <summary>
        /// Each provider flag comes from remote settings when that key is present. Otherwise the
        /// value already in settings is kept. Amplitude initialisation depends on the flag's final
        /// value.
        /// </summary>
        protected override void DoInit()
        {
            RemoteSettingsService remoteService = Services.GetService<RemoteSettingsService>();

            // A null entry means the remote key is absent.
            settings.useFirebaseAnalytics = remoteService[AnalyticsServiceData.USE_FIREBASE_ANALYTICS] != null ? remoteService[AnalyticsServiceData.USE_FIREBASE_ANALYTICS].GetBool() : settings.useFirebaseAnalytics;
            settings.useUnityAnalytics = remoteService[AnalyticsServiceData.USE_UNITY_ANALYTICS] != null ? remoteService[AnalyticsServiceData.USE_UNITY_ANALYTICS].GetBool() : settings.useUnityAnalytics;
            settings.useAmplitudeAnalytics = remoteService[AnalyticsServiceData.USE_AMPLITUDE_ANALYTICS] != null ? remoteService[AnalyticsServiceData.USE_AMPLITUDE_ANALYTICS].GetBool() : settings.useAmplitudeAnalytics;

            if (settings.useAmplitudeAnalytics)
            {
                InitialiseAmplitude();
            }
        }

        void InitialiseAmplitude()
        {

        }

        /// <summary>
        /// Held until SendSessionEvent is called. If it is null, sending does nothing, because
        /// SendEvent drops null events.
        /// </summary>
        public AnalyticsCustomEvent SessionEvent { get; set; }

        /// <summary>
        /// Sets the session event, which must be reported manually, usually on Session End.
        /// This is useful for timing session events.
        /// </summary>
        public void SetSessionEvent(AnalyticsCustomEvent ae) { SessionEvent = ae; }

        /// <summary>
        /// Sends the session event.
        /// </summary>
        public void SendSessionEvent()
        {
            SendEvent(SessionEvent);
        }

        /// <summary>
        /// Set User Property to the specified key and value.
        /// 
        /// Note that user properties have limited number. request specific keys to your maintainer first
        /// 
        /// https://firebase.google.com/docs/analytics/user-properties
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetUserProperty(string key, int value)
        {
            Kilogger.Debug("ANALYTICS MANAGER :: SETTING USER PROPERTY");

            if (settings.useFirebaseAnalytics)
            {
                Kilogger.Warn("ANALYTICS MANAGER :: USER PROPERTIES FOR FIREBASE NOT YET IMPLEMENTED");
            }
            if (settings.useUnityAnalytics)
            {
                Kilogger.Warn("ANALYTICS MANAGER :: USER PROPERTIES FOR UNIY NOT YET IMPLEMENTED");
            }
        }

        /// <summary>
        /// Set User Property to the specified key and value.
        /// 
        /// Note that user properties have limited number. request specific keys to your maintainer first
        /// 
        /// https://firebase.google.com/docs/analytics/user-properties
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetUserProperty(string key, string value)
        {
            Kilogger.Debug("ANALYTICS MANAGER :: SETTING USER PROPERTY");

            if (settings.useFirebaseAnalytics)
            {
                Kilogger.Warn("ANALYTICS MANAGER :: USER PROPERTIES FOR FIREBASE NOT YET IMPLEMENTED");
            }
            if (settings.useUnityAnalytics)
            {
                Kilogger.Warn("ANALYTICS MANAGER :: USER PROPERTIES FOR UNIY NOT YET IMPLEMENTED");
            }
        }

        /// <summary>
        /// Set User Property to the specified key and value.
        /// 
        /// Note that user properties have limited number. request specific keys to your maintainer first
        /// 
        /// https://firebase.google.com/docs/analytics/user-properties
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetUserProperty(string key, double value)
        {
            Kilogger.Debug("ANALYTICS MANAGER :: SETTING USER PROPERTY");

            if (settings.useFirebaseAnalytics)
            {
                Kilogger.Warn("ANALYTICS MANAGER :: USER PROPERTIES FOR FIREBASE NOT YET IMPLEMENTED");
            }
            if (settings.useUnityAnalytics)
            {
                Kilogger.Warn("ANALYTICS MANAGER :: USER PROPERTIES FOR UNIY NOT YET IMPLEMENTED");
            }
        }

        /// <summary>
        /// Set User Property to the specified key and value.
        /// 
        /// Note that user properties have limited number. request specific keys to your maintainer first
        /// 
        /// https://firebase.google.com/docs/analytics/user-properties
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetUserProperty(string key, float value)
        {
            Kilogger.Debug("ANALYTICS MANAGER :: SETTING USER PROPERTY");

            if (settings.useFirebaseAnalytics)
            {
                Kilogger.Warn("ANALYTICS MANAGER :: USER PROPERTIES FOR FIREBASE NOT YET IMPLEMENTED");
            }
            if (settings.useUnityAnalytics)
            {
                Kilogger.Warn("ANALYTICS MANAGER :: USER PROPERTIES FOR UNIY NOT YET IMPLEMENTED");
            }
        }

        /// <summary>
        /// Set User Property to the specified key and value.
        /// 
        /// Note that user properties have limited number. request specific keys to your maintainer first
        /// 
        /// https://firebase.google.com/docs/analytics/user-properties
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetUserProperty(string key, long value)
        {
            Kilogger.Debug("ANALYTICS MANAGER :: SETTING USER PROPERTY");

            if (settings.useFirebaseAnalytics)
            {
                Kilogger.Warn("ANALYTICS MANAGER :: USER PROPERTIES FOR FIREBASE NOT YET IMPLEMENTED");
            }
            if (settings.useUnityAnalytics)
            {
                Kilogger.Warn("ANALYTICS MANAGER :: USER PROPERTIES FOR UNIY NOT YET IMPLEMENTED");
            }
        }

        /// <summary>
        /// When set, this is refreshed through UpdateEvent before every send and merged into the
        /// Unity Analytics parameters.
        /// </summary>
        public AnalyticsCustomEvent Header { get; set; }

        /// <summary>
        /// Sends the event to the analytics servers. Only entries defined in Firebase with matching parameter names will get recorded
        /// </summary>
        /// <param name="ae">AnalyticsEvent object'</param>
        /// 
        public void SendEvent(AnalyticsCustomEvent ae)
        {
            Kilogger.Debug("ANALYTICS MANAGER :: SENDING ANALYTICS EVENT");

            // Null events are dropped before the header is touched. The implicit bool operator
            // does the null test.
            if (!ae) return;

            if (!!Header)
            {
                // The refresh happens before any provider runs, so all enabled providers see the
                // same header state.
                Header.UpdateEvent();
            }

            // The flags are independent. Any combination can be on, including none, in which case
            // nothing is sent.
            if (settings.useFirebaseAnalytics)
            {
                FirebaseAnalytics_SendEvent(ae);
            }
            if (settings.useUnityAnalytics)
            {
                UnityAnalytics_SendEvent(ae);
            }
            if (settings.useAmplitudeAnalytics)
            {
                AmplitudeAnalytics_SendEvent(ae);
            }
        }

        public void UnityAnalytics_SendEvent(AnalyticsCustomEvent ae)
        {
            // The result is only logged. A non-OK result neither stops the other providers nor
            // triggers a retry.
            AnalyticsResult result = Analytics.CustomEvent(ae.EventKey, ae.ValuesWithHeader(Header));

            Kilogger.Debug("ANALYTICS MANAGER :: ANALYTICS SENT " + result.ToString());
        }

        public void FirebaseAnalytics_SendEvent(AnalyticsCustomEvent ae)
        {

        }

         public void AmplitudeAnalytics_SendEvent(AnalyticsCustomEvent ae)
        {

        }

        /// <summary>
        /// Replaces spaces with underscores, so "level up" becomes "level_up".
        /// </summary>
        string FormatStringForFirebase(string s)
        {
            return s.Replace(' ', '_');
        }
    }
}
