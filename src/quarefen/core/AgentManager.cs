/*
 * Hands out hidden persistent Agent objects, reusing released ones first-in, first-out. Destroyed
 * agents are dropped from the pool through their destroy callback.
 */
using System.Collections.Generic;
using UnityEngine;

namespace quarefen.core {
	public static class AgentManager {

		public static List<Agent> availableAgents=new List<Agent>();

		static System.Action<Agent> onAgentDestroyed;

		public static Agent GetAgent() {

			// Outside play mode no agent is created and callers get null.
			if (!Application.isPlaying)
					return null;

			// A new agent survives scene loads and stays hidden; it joins the pool only once
			// ReleaseAgent is called.
			if (availableAgents.Count==0) {
				GameObject agentObj=new GameObject("agent");
				agentObj.hideFlags=HideFlags.HideInHierarchy | HideFlags.DontUnloadUnusedAsset;
				GameObject.DontDestroyOnLoad(agentObj.gameObject);
				Agent agent=agentObj.AddComponent<Agent>();
				agent.onDestroy+=OnAgentDestroyed;
				return agent;
			} 

			Agent ret=availableAgents[0];
			availableAgents.RemoveAt(0);
			return ret;
		}

		public static void ReleaseAgent(Agent a) {
			availableAgents.Add(a);
		}

		public static void OnAgentDestroyed(Agent a) {
			availableAgents.Remove(a);
		}
	}
}
