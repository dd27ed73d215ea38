/*
 * ScriptableObject asset, created from the Data/ChallengesConfig menu, that holds the first
 * challenge's config apart from the list of challenge configs.
 */
using System.Collections.Generic;
using telvivik.fluffyfall.challenges;
using UnityEngine;

namespace telvivik.fluffyfall.services
{
    [CreateAssetMenu( menuName = "Data/ChallengesConfig" )]
    public class ChallengesConfig : ScriptableObject {
        [Header("First Challenge")]
        public ChallengeConfig firstChallenge;
        [Header("Challenges")]
        public List<ChallengeConfig> challenges;

    }
}
