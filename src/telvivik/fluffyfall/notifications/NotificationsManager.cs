/*
 * Schedules the daily-reward local notifications through the VoxelBusters native plugin and
 * reports to analytics when the app was opened from one. One instance, kept by Awake and reached
 * through Instance, registers the launch handler. Init registers the alert types and is called
 * lazily before any scheduling or clearing. SubscribeNotifications clears everything, then reads
 * the daily reward's availability time and the translated texts and passes them to
 * RegisterForNotification. That method schedules three one-shot notifications, each tagged with a
 * target string that DidLaunchWithLocalNotificationEvent reads back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using quarefen.core;
using quarefen.services.analytics;
using telvivik.fluffyfall.analytics;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.reward;
using telvivik.fluffyfall.services.save;
using UnityEngine;
using VoxelBusters.NativePlugins;
using CrossPlatformNotification = VoxelBusters.NativePlugins.CrossPlatformNotification;
using eNotificationRepeatInterval = VoxelBusters.NativePlugins.eNotificationRepeatInterval;
using Reward = telvivik.fluffyfall.reward.Reward;
using RewardsManager = telvivik.fluffyfall.reward.RewardsManager;

namespace telvivik.fluffyfall.notifications
{
    public class NotificationsManager : MonoBehaviour
    {
        /// <summary>
        /// Key passed to RewardsManager to look up the daily reward whose availability time drives
        /// the schedule.
        /// </summary>
        public static string DAILY_REWARD = "DAILY";

        /// <summary>
        /// Set by Init. RegisterForNotification and UnsubscribeNotifications call Init first while
        /// this is still false, so the types get registered before the plugin is used.
        /// </summary>
        bool IsInitialized = false;
 
        private static NotificationsManager instance;
 
        /// <summary>
        /// Returns the instance set in Awake, or searches the scene if none is set yet. If none is
        /// found it logs a warning and returns null, so callers must cope with null.
        /// </summary>
        public static NotificationsManager Instance
        {
            get
            {
                if (!instance){
                  instance = FindObjectOfType(typeof (NotificationsManager)) as NotificationsManager;
                  if (!instance){
                    Kilogger.Warn ("There is no NotificationsManager but one script is trying to access it");
                  }
                }
                
                return instance;
            }
        }
 
        void Awake()
        {
            // Keeps the first instance: a later copy destroys its whole GameObject, so only the
            // first subscribes to the launch event and the handler is never added twice.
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
                NotificationService.DidLaunchWithLocalNotificationEvent +=
                             new NotificationService.ReceivedNotificationResponse(DidLaunchWithLocalNotificationEvent);
                
                Kilogger.Debug("NOTIFICATION SERVICE :: AWAKE REGISTERED");
            }

           
        }

        public void Init()
        {
            var notificationTypesToRegister = NotificationType.Badge | NotificationType.Alert | NotificationType.Sound;
            NPBinding.NotificationService.RegisterNotificationTypes(notificationTypesToRegister);
            IsInitialized = true;
            Kilogger.Debug("NOTIFICATION SERVICE :: INIT DONE");
        }

        /// <summary>
        /// Reads the "target" entry that GenericNotification put in UserInfo. Each of the three
        /// known targets sends a StartNotificationEvent carrying that same string; any other target
        /// is only logged.
        /// </summary>
        private void DidLaunchWithLocalNotificationEvent (CrossPlatformNotification _notification)
        {
            Kilogger.Debug("NOTIFICATION SERVICE :: STARTED FROM NOTIFICATION");
            var target = _notification.UserInfo["target"] as string;

            if (target.Equals("DailyReward"))
            {
                Services.GetService<AnalyticsService>().SendEvent(new StartNotificationEvent() { notificationType = target });
            }
            else if (target.Equals("DailyReward+1"))
            {
                Services.GetService<AnalyticsService>().SendEvent(new StartNotificationEvent() { notificationType = target });
            }
            else if (target.Equals("DailyReward+4"))
            {
                Services.GetService<AnalyticsService>().SendEvent(new StartNotificationEvent() { notificationType = target });
            }
            else
            {
                Kilogger.Debug("unknown target : " + target);
            }
        }

        /// <summary>
        /// Does nothing unless the saved notification setting is On. The delay is counted in
        /// seconds from now. A date already past schedules nothing, not even the two later
        /// notifications. A date within a minute is pushed back 60 seconds, so 30 s ahead becomes
        /// 90 s, while 120 s stays 120 s.
        /// </summary>
        public void RegisterForNotification(DateTime date, string header, string body)
        {
            var saveService = Services.GetService<SaveService>();

            if (saveService.Global.content.settings.NotificationActivated == Settings.Notifications.On)
            {
                if (!IsInitialized)
                {
                    Init();
                }
                double timer = (date - DateTime.UtcNow).TotalSeconds;
                if (timer < 0)
                {
                    Kilogger.Debug("Reward already available, no need for notification");
                    return;
                }

                if (timer <= 60)
                {
                    timer += 60;
                }

                // Only the first notification uses timer; the other two are placed from the
                // current time alone.
                CreateDailyNotification(timer, header, body);
                CreateDaily24Notification(timer, header, body);
                CreateDaily96Notification(timer, header, body);
            }
        }

        /// <summary>
        /// Runs Init if needed, then clears delivered notifications and cancels the scheduled local
        /// ones through the plugin.
        /// </summary>
        public void UnsubscribeNotifications()
        {
            Kilogger.Debug("Unregistered for notifications");
            if (!IsInitialized)
            {
                Init();
            }

            NPBinding.NotificationService.ClearNotifications(); 
            NPBinding.NotificationService.CancelAllLocalNotification(); 
        }

        /// <summary>
        /// Rebuilds the schedule. Everything is cancelled first, so calling this again does not
        /// stack a second set, and if notifications are switched off nothing is put back.
        /// </summary>
        public void SubscribeNotifications()
        {
            UnsubscribeNotifications();

            //DAILY
            Reward reward = RewardsManager.Instance.GetReward(DAILY_REWARD);
                
            // The texts come from the "NOTIFICATION HEADER" and "NOTIFICATION BODY" translation
            // keys, and all three notifications share them.
            RegisterForNotification(reward.AvailabilityTime, DataManager.Instance.Translation["NOTIFICATION HEADER"],
                DataManager.Instance.Translation["NOTIFICATION BODY"]);

            Kilogger.Debug("Registered for notifications");
        }

        void CreateDailyNotification(double timer, string header, string body)
        {
            // The delay, already adjusted in RegisterForNotification, is added to the local
            // current time to get the fire time.
            var time = DateTime.Now.AddSeconds(timer);
            Kilogger.Debug("NOTIFICATION SERVICE :: Set for " + time);
            GenericNotification(time, header, body, "DailyReward");
            
        }

        void CreateDaily24Notification(double timer, string header, string body)
        {
            // Ignores timer. It fires 72 hours from now, moved earlier by Time.time, the game's
            // scaled seconds since start; after 600 s it lands 71 h 50 min ahead.
            var time = DateTime.Now.AddHours(72).AddSeconds(-Time.time);
            Kilogger.Debug("NOTIFICATION SERVICE :: Set for " + time);

            GenericNotification(time, header, body, "DailyReward+1");
        }

        void CreateDaily96Notification(double timer, string header, string body)
        {
            // Same scheme with 168 hours: after 600 s it lands 167 h 50 min ahead.
            var time = DateTime.Now.AddHours(168).AddSeconds(-Time.time); 
            Kilogger.Debug("NOTIFICATION SERVICE :: Set for " + time);

            GenericNotification(time, header, body, "DailyReward+4");
        }

        /// <summary>
        /// Builds one non-repeating notification firing at time. header becomes the iOS alert
        /// action and the Android title, and body the alert text and Android ticker. target is
        /// stored in UserInfo under "target" for DidLaunchWithLocalNotificationEvent.
        /// </summary>
        private void GenericNotification(DateTime time, string header, string body, string target)
        {
            IDictionary data = new Dictionary<string,string>();
            data["target"] = target;

            // Initialize iOS specific properties
            CrossPlatformNotification.iOSSpecificProperties _iOSProperties   = new CrossPlatformNotification.iOSSpecificProperties();
            _iOSProperties.HasAction    = true;
            _iOSProperties.AlertAction  = header;

            // Initialize Android specific properties
            CrossPlatformNotification.AndroidSpecificProperties _androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();
            _androidProperties.ContentTitle = header;
            _androidProperties.TickerText = body;
            _androidProperties.LargeIcon = "Notification_Icon.png";


            // Initialize notification content
            var _notification                   = new CrossPlatformNotification();
            _notification.AlertBody             = body;
            _notification.FireDate              = time;
            _notification.RepeatInterval        = eNotificationRepeatInterval.NONE ;
            _notification.UserInfo              = data;
            _notification.SoundName             = "Notification.mp3";
            _notification.iOSProperties         = _iOSProperties;
            _notification.AndroidProperties     = _androidProperties;

            // Schedule local notification
            NPBinding.NotificationService.ScheduleLocalNotification(_notification);
        }

    }
}
