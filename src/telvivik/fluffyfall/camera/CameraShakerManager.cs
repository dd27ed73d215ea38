/*
 * Shakes the camera through the CameraFollow on this object whenever the game controller reports
 * an obstacle hit or collision.
 */
using UnityEngine;

namespace telvivik.fluffyfall.camera {
    public class CameraShakerManager : MonoBehaviour {
        public game.FluffyGameController fgc;

        private game.CameraFollow cf;

        // Use this for initialization
        void Start() {
            cf = GetComponent<game.CameraFollow>();
            fgc.OnHitObstacle += TriggerShaking;
            fgc.OnCollideObstacle += TriggerShaking;
        }

        private void TriggerShaking() {
            cf.ShakeCam();
        }

        /// <summary>
        /// This overload matches the collision event's signature and ignores the obstacle type.
        /// </summary>
        private void TriggerShaking(game.ObstacleType type) {
            cf.ShakeCam();
        }
    }
}
