// Stand-in for VoxelBusters Native Plugins (VoxelBusters.NativePlugins): local notifications kept and logged, a launch from a tapped one (LaunchTarget); network connectivity (connected unless Offline).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public static class NPBinding
	{
		public static NotificationService NotificationService { get; } = new NotificationService();
		public static NetworkConnectivity NetworkConnectivity { get; } = new NetworkConnectivity();
	}

	[Flags]
	public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

	public enum eNotificationRepeatInterval { NONE, MINUTE, HOUR, DAY, WEEK, MONTH, YEAR }

	public class CrossPlatformNotification
	{
		public class iOSSpecificProperties
		{
			public bool HasAction { get; set; }
			public string AlertAction { get; set; }
		}

		public class AndroidSpecificProperties
		{
			public string ContentTitle { get; set; }
			public string TickerText { get; set; }
			public string LargeIcon { get; set; }
		}

		public string AlertBody { get; set; }
		public DateTime FireDate { get; set; }
		public eNotificationRepeatInterval RepeatInterval { get; set; }
		public IDictionary UserInfo { get; set; }
		public string SoundName { get; set; }
		public iOSSpecificProperties iOSProperties { get; set; }
		public AndroidSpecificProperties AndroidProperties { get; set; }
	}

	/// <summary>Local notifications: scheduled ones are kept (by id) until cancelled.</summary>
	public class NotificationService
	{
		public delegate void ReceivedNotificationResponse(CrossPlatformNotification notification);

		/// <summary>Set by the start for --notification: the app was launched by tapping a notification with that target.</summary>
		public static string LaunchTarget;

		private static ReceivedNotificationResponse didLaunch;

		/// <summary>When LaunchTarget is set, raised once, on the game's frame after a component subscribes.</summary>
		public static event ReceivedNotificationResponse DidLaunchWithLocalNotificationEvent
		{
			add
			{
				didLaunch += value;
				if (LaunchTarget != null && value.Target is MonoBehaviour owner) {
					owner.StartCoroutine(Launch());
				}
			}
			remove { didLaunch -= value; }
		}

		private static IEnumerator Launch()
		{
			yield return null;
			string target = LaunchTarget;
			LaunchTarget = null;
			if (target != null && didLaunch != null) {
				Debug.Log("[Notifications] launched from the notification with target " + target);
				didLaunch(new CrossPlatformNotification { UserInfo = new Dictionary<string, string> { { "target", target } } });
			}
		}

		private readonly Dictionary<string, CrossPlatformNotification> scheduled = new Dictionary<string, CrossPlatformNotification>();
		private int lastId;

		/// <summary>The notifications now scheduled, by id.</summary>
		public IReadOnlyDictionary<string, CrossPlatformNotification> Scheduled { get { return scheduled; } }

		public void RegisterNotificationTypes(NotificationType types)
		{
			Debug.Log("[Notifications] registered " + types);
		}

		public string ScheduleLocalNotification(CrossPlatformNotification notification)
		{
			string id = (++lastId).ToString();
			scheduled[id] = notification;
			var title = notification.AndroidProperties != null ? notification.AndroidProperties.ContentTitle : null;
			var target = notification.UserInfo != null ? notification.UserInfo["target"] : null;
			Debug.Log("[Notifications] scheduled " + id + " for " + notification.FireDate.ToString("yyyy-MM-dd HH:mm:ss") + ": \"" + title + "\" \"" + notification.AlertBody + "\" target " + target + ", repeat " + notification.RepeatInterval);
			return id;
		}

		public void CancelLocalNotification(string id)
		{
			scheduled.Remove(id);
			Debug.Log("[Notifications] cancelled " + id);
		}

		public void CancelAllLocalNotification()
		{
			scheduled.Clear();
			Debug.Log("[Notifications] cancelled all");
		}

		public void ClearNotifications()
		{
			Debug.Log("[Notifications] cleared the shown notifications");
		}
	}

	/// <summary>Network connectivity: connected unless Offline is set.</summary>
	public class NetworkConnectivity
	{
		public delegate void NetworkConnectivityChanged(bool isConnected);

		public static event NetworkConnectivityChanged NetworkConnectivityChangedEvent;

		private static bool offline;

		/// <summary>Set by the start for --offline. A change after Initialise raises NetworkConnectivityChangedEvent.</summary>
		public static bool Offline {
			get { return offline; }
			set {
				if (offline == value) return;
				offline = value;
				Debug.Log("[Network] " + (offline ? "offline" : "online"));
				if (NPBinding.NetworkConnectivity.initialised) {
					NetworkConnectivityChangedEvent?.Invoke(!offline);
				}
			}
		}

		private bool initialised;

		public bool IsConnected { get { return !offline; } }

		/// <summary>Starts watching the network and reports the current state.</summary>
		public void Initialise()
		{
			initialised = true;
			Debug.Log("[Network] watching: " + (IsConnected ? "connected" : "not connected"));
			NetworkConnectivityChangedEvent?.Invoke(IsConnected);
		}
	}
}
