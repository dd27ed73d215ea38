/*
 * Inspector settings that choose which analytics providers are enabled. The constants are the
 * remote setting keys AnalyticsService reads to override each flag when a remote value is present.
 */
using quarefen.core;
using NCrontab;
using UnityEngine;



namespace quarefen.services.analytics
{
    public class AnalyticsServiceData : ServiceSettings
    {
        public const string USE_UNITY_ANALYTICS = "USE_UNITY_ANALYTICS";
        public const string USE_FIREBASE_ANALYTICS = "USE_FIREBASE_ANALYTICS";
        public const string USE_AMPLITUDE_ANALYTICS = "USE_AMPLITUDE_ANALYTICS";

        [Header("Analytics Providers")]
        public bool useUnityAnalytics;
        public bool useFirebaseAnalytics;
        public bool useAmplitudeAnalytics;

        [Header("Amplitude data")]
        public string AmplitudeAPIKey;
    }
}
