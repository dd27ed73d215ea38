using UnityEngine;

namespace telvivik.fluffyfall.challenges
{
    /// <summary>
    /// A rule a challenge adds to its run, told of the run's start, moves, score and end by
    /// Challenge. This base logs them; a challenge lists its addons in its config.
    /// </summary>
    [CreateAssetMenu(menuName = "Data/Challenge Gameplay Addon")]
    public class ChallengeGameplayAddon : ScriptableObject
    {
        public virtual void OnGameStart()
        {
            Kilogger.Debug("CHALLENGE ADDON :: " + name + " :: GAME START");
        }

        public virtual void OnPositionUpdate(Vector3 deltaPosition, Vector3 fallDelta, Vector3 horizontalDelta)
        {
        }

        public virtual void OnScoreUpdate(float score)
        {
        }

        public virtual void OnGameEnded()
        {
            Kilogger.Debug("CHALLENGE ADDON :: " + name + " :: GAME ENDED");
        }
    }
}
