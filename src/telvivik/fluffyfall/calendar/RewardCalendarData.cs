/*
 * Settings asset for the daily reward calendar. It holds the scene to load, the ordered list of
 * daily rewards, and a debug override of the current day.
 */
using quarefen.core;
using System.Collections.Generic;
using UnityEngine;

namespace telvivik.fluffyfall.calendar
{
    [CreateAssetMenu(menuName = "Services/Calendar Rewards")]
    public class RewardCalendarData : ServiceSettings
    {
        [Header("Config")]
        public SceneStruct calendarScene;
        public List<RewardValue> rewards;

        [Header("Mock")]
        public bool isMocked;
        [Range(0, 5)]
        public int mockDay;

        /// <summary>
        /// Gold entries carry their gold amount as their numeric value, which is read by casting to
        /// int; Error, Fluffy and Shiny use 0, 1 and 2.
        /// </summary>
        public enum RewardValue
        {
            Error = 0,
            g20 = 20,
            g30 = 30,
            g40 = 40,
            Fluffy = 1,
            g50 = 50,
            g60 = 60,
            Shiny = 2,
            g80 = 80,
            g100 = 100,
            g120 = 120
        }
    }
}
