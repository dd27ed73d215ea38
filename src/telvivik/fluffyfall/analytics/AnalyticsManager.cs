/*
 * Scene singleton that forwards custom events to Unity Analytics and exposes a SessionEvent with a
 * public setter. Awake keeps the first manager, destroys the GameObject of later ones, and creates
 * a fresh SessionEvent.
 */
using UnityEngine;
using UnityEngine.Analytics;

namespace telvivik.fluffyfall.analytics
{
    public class AnalyticsManager : MonoBehaviour {
		

		private static AnalyticsManager instance;


		public static AnalyticsManager Instance {
			get {
				if (!instance) {
					instance = FindObjectOfType (typeof(AnalyticsManager)) as AnalyticsManager;

					if (!instance) {
						Kilogger.Warn ("There is no AnalyticsManager but one script is trying to access it");
					}
				}

				return instance;
			}
		}

		private void Awake(){

			if (instance != null) {
				if (instance != this) {
					Destroy (gameObject);
				}
			} else {
				instance = this;			
			}

			SessionEvent = new SessionEvent ();

		}

        public SessionEvent SessionEvent { get; set; }

        public void SendAnalytics(AnalyticsEvent e) {

            // The result from Unity Analytics is only logged, not returned, so callers cannot tell
            // whether the event was accepted.
            AnalyticsResult result = Analytics.CustomEvent(e.EventKey,e.Values);
			Kilogger.Debug ("ANALYTICS MANAGER :: ANALYTICS SENT " + result.ToString ());
        }
	}
}
