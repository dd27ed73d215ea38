/*
 * Wraps the native plugin's network connectivity service as a scene singleton. Start initialises
 * the service. While the component is enabled, it relays the service's static change event to
 * subscribers of OnConnectionStatusChanged. IsConnectedToInternet reads the current state on
 * demand. Awake keeps the first instance and destroys the GameObject of any later one.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace quarefen.tools.networking
{
    public class InternetConnectivityChecker : MonoBehaviour {

		public event System.Action<bool> OnConnectionStatusChanged;

        private static InternetConnectivityChecker instance;

        public static InternetConnectivityChecker Instance {
			get {
				// Unity's overloaded bool test treats a destroyed instance as missing, so the
				// getter searches the scene again; if nothing is found it logs a warning and
				// returns null.
				if (!instance) {
					instance = FindObjectOfType (typeof(InternetConnectivityChecker)) as InternetConnectivityChecker;

					if (!instance) {
						Kilogger.Warn ("There is no InternetConnectivityChecker but one script is trying to access it");
					}
				}

				return instance;
			}
		}

        private void Awake()
        {

            if (instance != null)
            {
                if (instance != this)
                {
                    Destroy(gameObject);
                }
            }
            else
            {
                instance = this;
            }

        }


        private void Start () {
			NPBinding.NetworkConnectivity.Initialise ();
		}

		void OnEnable()
		{
			// The subscription follows the enable state, so a disabled checker relays no changes.
			NetworkConnectivity.NetworkConnectivityChangedEvent += NetworkConnectivityChangedEvent;
		}

		void OnDisable()
		{
			NetworkConnectivity.NetworkConnectivityChangedEvent -= NetworkConnectivityChangedEvent;
		}

		private void NetworkConnectivityChangedEvent ( bool _isConnected )
		{
			Kilogger.Debug("Connectivity status changed : " + _isConnected);
			if (OnConnectionStatusChanged != null) {
				OnConnectionStatusChanged.Invoke (_isConnected);
			}
		}

		public bool IsConnectedToInternet
		{
			get
			{
                return NPBinding.NetworkConnectivity.IsConnected;
			}
		}
    }
}
