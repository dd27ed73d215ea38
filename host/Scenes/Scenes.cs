using UnityEngine;

namespace host {
	/// <summary>The scene builders, by scene name (Engine.SceneBuilders): what each scene holds when loaded.</summary>
	public static class Scenes {
		/// <summary>The scene loaded first: the one holding ApplicationManager.</summary>
		public const string Boot = "Boot";

		public static void Register() {
			MenuScenes.Register();
			GameScenes.Register();
			GatchaScenes.Register();
			RewardScenes.Register();
		}
	}
}
