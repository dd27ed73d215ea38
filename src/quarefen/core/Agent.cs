/*
 * Relays Unity's destroy, pause and quit messages to subscribed delegates, calling each only when
 * something is subscribed; the destroy callback receives the agent itself.
 */
namespace quarefen.core {

	using UnityEngine;
	using System;

	public class Agent:MonoBehaviour {

		public event Action<bool> onApplicationPause;
		public event Action onApplicationQuit;
		public event Action onGUI;
		public Action<Agent> onDestroy;
	
		void OnDestroy(){
			if (onDestroy!=null)
					onDestroy(this);
		}

		void OnApplicationPause (bool pause) {
			if (onApplicationPause!=null)
					onApplicationPause(pause);
		}

		void OnApplicationQuit () {
			if (onApplicationQuit!=null)
					onApplicationQuit();
		}
	}
}
