using UnityEngine;

namespace host {
	public static class RewardScenes {
		public static void Register() {

		}
	}
}
