using UnityEngine;

namespace host {
	public static partial class GameScenes {
		/// <summary>The challenge offer, objective, won and failed panels of the game HUD.</summary>
		static void ChallengeHUD(Transform hud) {
		}
	}
}
