/*
 * Works out the next rainbow day from two remotely configured sources: a JSON list of specific
 * dates and a cron expression. It returns whichever is earlier. Each source is read inside its own
 * try block, so a failure in one is logged and the other is still used. If both fail, the result
 * stays DateTime.MaxValue. IsRainbowDay and both countdowns recompute this date on every read, and
 * a single instance is kept through Instance and Awake.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using quarefen.core.remote;
using NCrontab;
using UnityEngine;

namespace telvivik.fluffyfall.rainbowday
{
    public class RainbowDayManager : MonoBehaviour
    {
        private static RainbowDayManager instance;

        /// <summary>
        /// Looks up a scene instance lazily when Awake has not yet registered one. It can still
        /// return null, with only a warning logged.
        /// </summary>
        public static RainbowDayManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<RainbowDayManager>();
                    if (!instance) Kilogger.Warn("There is no RainbowDayManager but one script is trying to access it");
                }
                return instance;
            }
        }

        private void Awake()
        {
            // A second copy destroys its whole GameObject, so the first registered instance stays
            // the only one.
            if (instance != null)
            {
                if (instance != this)
                {
                    Destroy(this.gameObject);
                }
            }
            else
            {
                instance = this;
            }
        }

        public bool IsRainbowDay => NextRainbowDay.Date == DateTime.Now.Date;

        public DateTime NextRainbowDay
        {
            get
            {
                // MaxValue stands for "no rainbow day found". Any real date found later replaces
                // it.
                DateTime specificRainbowDay = DateTime.MaxValue;
                try
                {
                    RainbowDaysRemoteData data = RemoteModels.GetRemoteModel<RainbowDaysRemoteData>();
                    SpecificRainbowDays specificRainbowDays = JsonUtility.FromJson<SpecificRainbowDays>(data.SpecificRainbowDays);
                    foreach (DateTime date in specificRainbowDays.RainbowDays)
                    {
                        // Keeps the earliest date that is not in the past. For example, a list of
                        // yesterday, next week and tomorrow yields tomorrow. Parsed dates carry no
                        // time of day, so today's date passes the >= check.
                        if (date <= specificRainbowDay && date >= DateTime.Now.Date)
                        {
                            specificRainbowDay = date;
                        }
                    }
                }
                catch
                {
                    // Reached on any exception while reading or parsing the list, for example a
                    // null rainbowDays list failing in the foreach. The cron source below is still
                    // tried.
                    RainbowDaysRemoteData data = RemoteModels.GetRemoteModel<RainbowDaysRemoteData>();
                    Kilogger.Debug($"RAINBOW DAY MANAGER :: '{data.SpecificRainbowDays}' COULD NOT READ SPECIFIC RAINBOW DAYS, PURSUING...");
                }

                try
                {
                    RainbowDaysRemoteData data = RemoteModels.GetRemoteModel<RainbowDaysRemoteData>();
                    CrontabSchedule schedule = CrontabSchedule.Parse(data.RainbowCrontab);
                    // NCrontab returns the next occurrence strictly after the base time. Starting
                    // a minute before today's midnight means an occurrence at 00:00 today is still
                    // counted, and none of yesterday's is.
                    DateTime cronRainbowDay = schedule.GetNextOccurrence(DateTime.Now.Date.AddMinutes(-1)).Date;
                    // The cron date replaces the specific date only when it is strictly earlier.
                    // If the list is empty, the cron date always wins over MaxValue.
                    if (specificRainbowDay > cronRainbowDay)
                    {
                        Kilogger.Debug("RAINBOW DAY MANAGER :: next occurence is in less days than next specific");
                        specificRainbowDay = cronRainbowDay;
                    }
                }
                catch
                {
                    RainbowDaysRemoteData data = RemoteModels.GetRemoteModel<RainbowDaysRemoteData>();
                    Kilogger.Warn($"RAINBOW DAY MANAGER :: '{data.RainbowCrontab}' CRON COULD NOT BE READ, PURSUING...");
                }
                
                return specificRainbowDay;
            }
        }

        /// <summary>
        /// Measured against midnight of the rainbow day. When today is the rainbow day, this value
        /// is negative.
        /// </summary>
        public TimeSpan TimeToRainbowDay => NextRainbowDay - DateTime.Now;

        /// <summary>
        /// The time left until the next midnight, which is when a rainbow day ends.
        /// </summary>
        public TimeSpan TimeToRainbowEnd => DateTime.Now.Date.AddDays(1) - DateTime.Now;

        [Serializable]
        public class SpecificRainbowDays
        {
            public List<string> rainbowDays;

            public List<DateTime> RainbowDays
            {
                get
                {
                    List<DateTime> rbDays = new List<DateTime>();
                    foreach (string day in rainbowDays)
                    {
                        // Only the exact dd/MM/yyyy form is accepted. Entries that do not match
                        // are logged and skipped, so the rest of the list still counts.
                        if (DateTime.TryParseExact(day, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime rbDay))
                        {
                            rbDays.Add(rbDay);
                        }
                        else
                        {
                            Kilogger.Warn($"RAINBOW DAY MANAGER :: {day} WAS NOT RECOGNISED AS A VALID RAINBOW DAY");
                        }
                    }
                    return rbDays;
                }
            }
        }
    }
}
