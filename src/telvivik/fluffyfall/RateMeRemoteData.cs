/*
 * Remote settings for the rate-me prompt: an on/off flag and a games-between-prompts count.
 */
using System;
using quarefen.core.remote;

namespace telvivik.fluffyfall
{
    [Serializable]
    public class RateMeRemoteData : RemoteModel
    {
        public bool RateMeActivated = false;
        public int GamesBetweenTwoRateMe = 10;
    }
}
