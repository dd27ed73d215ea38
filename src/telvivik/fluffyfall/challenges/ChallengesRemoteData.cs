/*
 * Remotely configurable challenge settings whose initializers act as defaults; ChallengeService
 * parses ChallengeStartDate as dd/MM/yyyy.
 */
using quarefen.core.remote;

namespace telvivik.fluffyfall.challenges
{
    public class ChallengesRemoteData : RemoteModel
    {
        public string ChallengeStartDate = "09/03/2018";
        public int ChallengeNumberOfLifes = 2;
        public int ChallengeStartNumberOfLife = 1;
        public int ChallengeRestoreLifeDelay = 30;
    }
}
