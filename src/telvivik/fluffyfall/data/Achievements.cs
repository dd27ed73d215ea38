/*
 * Defines a Unity asset, creatable from the asset menu, that holds a list of achievement
 * objectives. Each objective has an id, a name, an objective type and a list of steps. Each step
 * holds a numeric target and a one-shot flag.
 */
using System.Collections.Generic;
using quarefen.tools.editortools;
using UnityEngine;

namespace telvivik.fluffyfall.data {
    [CreateAssetMenu(menuName = "Data/Achievements Data")]
    public class Achievements : ScriptableObject
    {
        public List<AchievementObjective> objectives;
    
        /// <summary>
        /// Serializable, so Unity stores these nested objects inside the asset and shows them in
        /// the inspector.
        /// </summary>
        [System.Serializable]
        public class AchievementObjective {
            [GUID()]
            public string id;
            public string name;
            public ObjectiveType objective;
            public List<AchievementStep> steps;
        }
    
        [System.Serializable]
        public class AchievementStep {
            public string achievementId;
            public string name;
            public bool oneShot;
            public float objective;
        }
    
        public enum ObjectiveType {
            ScorePoints,
            BestScore,
            CollectFluffies,
            WinGold,
            Deaths,
            ObstaclesWithoutDiying,
            GatherGoldOneGame,
            HitIce,
            PointWithoutHittingObstacles,
            CompleteMissions,
        }
    }
}
