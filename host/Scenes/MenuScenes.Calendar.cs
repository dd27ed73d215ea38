using telvivik.fluffyfall.calendar;
using UnityEngine;

namespace host {
	public static partial class MenuScenes {
		/// <summary>The daily calendar, loaded when a reward is due or asked for.</summary>
		static void CalendarScene() {
			SceneKit.Wire(Screen("Calendar", null, typeof(RewardCalendarManager)));
		}
	}
}
