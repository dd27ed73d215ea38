/*
 * Remote settings that give each of four lucky cards an integer reward, defaulting to 20, 30, 40
 * and 50.
 */
using System;
using quarefen.core.remote;

namespace telvivik.fluffyfall.remote
{
    [Serializable]
    public class LuckyCardsRemoteData : RemoteModel
    {
        public int Card1Reward = 20;
        public int Card2Reward = 30;
        public int Card3Reward = 40;
        public int Card4Reward = 50;
    }
}
