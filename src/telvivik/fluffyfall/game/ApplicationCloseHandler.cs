/*
 * Turns Unity's quit, pause and focus callbacks into OnQuit, OnPause and OnFocus events, and runs
 * a suspend step first on quitting or pausing. Suspending subscribes notifications, reports the
 * session to analytics and saves the game, while resuming records the time and unsubscribes
 * notifications. Session length is Time.time minus the last resume time, and the analytics session
 * event is sent and replaced on each suspend.
 */
using System;
using UnityEngine;

using quarefen.core;
using quarefen.services.analytics;
using telvivik.fluffyfall.ads;
using telvivik.fluffyfall.services;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.analytics;
using telvivik.fluffyfall.notifications;

namespace telvivik.fluffyfall.game
{
    public class ApplicationCloseHandler : MonoBehaviour
    {
        #region PRIVATE VARS
        private static ApplicationCloseHandler instance;

        const string TOTAL_TIME_PLAYED = "TOTAL_TIME_PLAYED";

        /// <summary>
        /// Time.time at the last resume; it stays 0 until the app first resumes, so the first
        /// report covers the whole time since startup. E.g. resumed at 120 s and paused at 300 s
        /// reports 180.
        /// </summary>
        float resumeTime;

        #endregion

        #region PROPERTIES
        public static ApplicationCloseHandler Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<ApplicationCloseHandler>();
                    if (!instance)
                    {
                        Kilogger.Warn("There is no ApplicationCloseHandler but one script is trying to access it");
                    }
                }
                return instance;
            }
        }
        #endregion

        #region EVENTS
        public event Action OnQuit;
        public event Action<bool> OnFocus;
        public event Action<bool> OnPause;
        #endregion

        #region MONOBEHAVIOUR CALLBACKS

        private void Awake()
        {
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
        #endregion

        #region APPLICATION CALLBACKS
        void OnApplicationQuit()
        {
            Kilogger.Debug("ON APPLICATION QUIT");

            OnSuspend();

            if (OnQuit != null)
            {
                OnQuit();
            }
        }

        void ReportSessionAnalytics(float timeReport)
        {
            SaveService saveService = Services.GetService<SaveService>();
            AnalyticsService analyticsService = Services.GetService<AnalyticsService>();

            // Time and gold are filled in only when both the session event and the save exist, but
            // the event is sent either way and then replaced, so the next report starts from a
            // fresh event.
            SessionEvent sessionEvent = analyticsService.SessionEvent as SessionEvent;
            if (sessionEvent && saveService.Save)
            {
                sessionEvent.time = timeReport;
                sessionEvent.goldRemaining = saveService.Save.Gold;
            }

            analyticsService.SendSessionEvent();

            analyticsService.SetSessionEvent(new SessionEvent());

            // Ads availability and the challenge event are reset after sending so the next suspend
            // does not report them again.
            if (AdsManager.Instance)
            {
                analyticsService.SendEvent(AdsManager.Instance.AdsAvailability);

                AdsManager.Instance.AdsAvailability = new AdsAvailability();
            }

            ChallengeService challengeService = Services.GetService<ChallengeService>();

            if (challengeService.ChallengeEvent != null)
            {
                analyticsService.SendEvent(challengeService.ChallengeEvent);
                challengeService.ChallengeEvent = null;
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                OnSuspend();
            }
            else
            {
                // Only the resume branch moves resumeTime; the events fire after the handling in
                // both branches.
                resumeTime = Time.time;
                NotificationsManager.Instance.UnsubscribeNotifications();
            }

            if (OnPause != null)
            {
                OnPause(pauseStatus);
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
            if (OnFocus != null)
            {
                OnFocus(hasFocus);
            }
        }

        void OnSuspend()
        {
            SaveService saveService = Services.GetService<SaveService>();

            NotificationsManager.Instance.SubscribeNotifications();

            // The report is made before the save is requested.
            ReportSessionAnalytics(Time.time-resumeTime);
            saveService.SaveGame((success) =>
            {
                Kilogger.Debug("SAVED GAME ON  APPLICATION SUSPEND : " + success);
            }, true);
        }
        #endregion
    }
}
