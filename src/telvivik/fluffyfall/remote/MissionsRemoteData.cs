/*
 * Remote settings with one flag, off by default, for doubling mission rewards.
 */
using System;
using quarefen.core.remote;

namespace telvivik.fluffyfall.remote
{
    [Serializable]
    public class MissionsRemoteData : RemoteModel
    {
        public bool CanDoubleMissionReward = false;
    }
}
