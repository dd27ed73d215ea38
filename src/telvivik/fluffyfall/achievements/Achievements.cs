/*
 * Defines a data asset, made from the Data menu, holding a list of achievement definitions. Each
 * definition has an id, a name, an ObjectiveType that says what is counted, and a list of steps.
 * Each step carries its own id, name, oneShot flag and numeric objective value.
 */
using System.Collections.Generic;
using quarefen.tools.editortools;
using UnityEngine;

namespace telvivik.fluffyfall.achievements
{
    
    [CreateAssetMenu(menuName = "Data/Achievements Data")]
    public class Achievements : ScriptableObject
    {
        [System.Serializable]
        public class AchievementObjective
        {
            /// <summary>
            /// The GUID attribute from the editor tools marks this string for the editor.
            /// </summary>
            [GUID] public string id;
            public string name;
            public ObjectiveType objective;
            public List<AchievementStep> steps;
        }

        [System.Serializable]
        public class AchievementStep
        {
            public string achievementId;
            public string name;
            public bool oneShot;
            public float objective;
        }

        public enum ObjectiveType
        {
            ScorePoints,
            BestScore,
            CollectFluffies,
            WinGold,
            Deaths,
            ObstaclesWithoutDiying,
            GatherGoldOneGame,
            HitIce,
            PointWithoutHittingObstacles,
            CompleteMissions
        }
        
        /// <summary>
        /// The only serialized data in the asset; it may be empty.
        /// </summary>
        public List<AchievementObjective> objectives;
        
    }
    
}
