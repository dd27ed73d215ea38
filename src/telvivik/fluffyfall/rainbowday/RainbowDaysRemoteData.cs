/*
 * Remote settings for rainbow days: a float rate-up value, a specific-days string and a crontab
 * string.
 */
using System;
using quarefen.core.remote;

namespace telvivik.fluffyfall.rainbowday
{
    [Serializable]
    public class RainbowDaysRemoteData : RemoteModel
    {
        public float RateUpValue = 2.0f;

        public string SpecificRainbowDays = "{}";

        public string RainbowCrontab = String.Empty;
    }
}
