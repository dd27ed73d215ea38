/*
 * Inspector settings for ChallengeService. The life values are read from ChallengesRemoteData on
 * every access, so they follow the current remote model rather than the asset.
 */
using quarefen.core;
using UnityEngine;

namespace telvivik.fluffyfall.services
{
    using quarefen.core.remote;
    using telvivik.fluffyfall.challenges;

    [CreateAssetMenu(menuName = "Services/Challenge Service Data")]
    public class ChallengeServiceData : ServiceSettings
    {
        public ChallengesConfig challengesConfig;

        /// <summary>
        /// Games played that GetChallenge requires before it returns anything.
        /// </summary>
        [Header("Challenge Display")]
        public int minTotalGamesToStartChallenges;

        [Header("Debug")]
        [SerializeField]
        private bool forceChallengeAvailable;
        /// <summary>
        /// Used instead of the computed day count in debug builds.
        /// </summary>
        public int debugNumberOfDaysSinceStart;

        public int StartNumberOfLifeForChallenge
        {
            get
            {
                ChallengesRemoteData challengeRemoteData = RemoteModels.GetRemoteModel<ChallengesRemoteData>();
                return challengeRemoteData.ChallengeStartNumberOfLife;
            }
        }

        public int RestoreLifesDelay
        {
            get
            {
                ChallengesRemoteData challengeRemoteData = RemoteModels.GetRemoteModel<ChallengesRemoteData>();
                return challengeRemoteData.ChallengeRestoreLifeDelay;
            }
        }

        public bool ForceChallengeAvailable
        {
            get
            {
                // The forced-availability flag counts only in debug builds.
                return Debug.isDebugBuild && forceChallengeAvailable;
            }
        }
    }
}
