/*
 * Defines a data asset listing missions. Each mission has an id, an unlock score, display text,
 * the action it counts and its frame: one game, across games, or in a row. Each also has a list of
 * numeric objective values.
 */
using System.Collections.Generic;
using quarefen.tools.editortools;
using UnityEngine;

namespace telvivik.fluffyfall.missions
{
    [CreateAssetMenu(menuName = "Data/Missions")]
    public class Missions : ScriptableObject
    {
        [System.Serializable]
        public class Mission
        {
            [GUID] public string guid;
            /// <summary>
            /// New missions created in the inspector start with this placeholder name.
            /// </summary>
            public string name = "new mission";
            public float unlockScore;
            public string text;
            public MissionType type;
            public MissionFrame frame;
            public List<float> objectives;
        }

        public enum MissionFrame
        {
            OneGame,
            MultiGame,
            InARow
        }

        public enum MissionType
        {
            DoPoints,
            DoDistance,
            DoRotation,
            CollideObstacleWithoutDiying,
            HitIce,
            GatherGold,
            TimeOnFire,
            BeOnFire,
            PerfectTubePass,
            AvoidObstacle,
            AvoidFire,
            AvoidLaser,
            AvoidSaw,
            AvoidLava,
            AvoidResistance

        }

        public List<Mission> missions;
    }
}
