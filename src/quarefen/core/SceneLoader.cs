using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;

namespace quarefen.core {
	/// <summary>
	/// Implements scene loading and merging functionalities with some small extras.
	/// </summary>
	public class SceneLoader {
		/// <summary>
		/// Loads the a scene from its struct.
		/// </summary>
		/// <param name="scene">Scene.</param>
		/// <param name="loadMode">Load mode.</param>
		public static void Load (SceneStruct scene, LoadSceneMode loadMode = LoadSceneMode.Additive) {
			// Passes an empty action so the callback-taking overload always has a non-null
			// delegate to store.
			Load (scene, () => {}, loadMode);
		}

		/// <summary>
		/// Loads the a scene from its struct.
		/// </summary>
		/// <param name="scene">Scene.</param>
		/// <param name="onSceneLoaded">On scene loaded.</param>
		/// <param name="loadMode">Load mode.</param>
		public static void Load (SceneStruct scene, System.Action onSceneLoaded, LoadSceneMode loadMode = LoadSceneMode.Additive) {
			// Each call builds its own Loader, so concurrent loads keep separate scene names,
			// callbacks and destinations.
			new Loader ().Load (scene.sceneName, onSceneLoaded, loadMode);
		}

		/// <summary>
		/// Loads the a scene from its struct.
		/// </summary>
		/// <param name="scene">Scene.</param>
		/// <param name="onSceneLoaded">On scene loaded.</param>
		/// <param name="loadMode">Load mode.</param>
		public static void Load (SceneStruct scene, System.Action<Scene> onSceneLoaded, LoadSceneMode loadMode = LoadSceneMode.Additive) {
			new Loader ().Load (scene.sceneName, onSceneLoaded, loadMode);
		}

		/// <summary>
		/// Load the specified scene and merge it into the currently active scene.
		/// </summary>
		/// <param name="scene">Scene struct</param>
		public static void LoadAndMerge (SceneStruct scene) {
			// The active scene is read now, at call time, not when the load completes; a scene
			// activated in between is not the merge target.
			new Loader ().Load (scene.sceneName, SceneManager.GetActiveScene (), () => {});
		}

		/// <summary>
		/// Load the specified scene and merge it into the currently active scene.
		/// </summary>
		/// <param name="scene">Scene struct</param>
		/// <param name="onSceneLoaded">On scene load callback.</param>
		public static void LoadAndMerge (SceneStruct scene, System.Action onSceneLoaded) {
			new Loader ().Load (scene.sceneName, SceneManager.GetActiveScene (), onSceneLoaded);
		}

		/// <summary>
		/// Load the specified scene and merge it into the currently active scene.
		/// </summary>
		/// <param name="scene">Scene struct</param>
		/// <param name="onSceneLoaded">On scene load callback which provides the merged scene.</param>
		public static void LoadAndMerge (SceneStruct scene, System.Action<Scene> onSceneLoaded) {
			new Loader ().Load (scene.sceneName, SceneManager.GetActiveScene (), onSceneLoaded);
		}

		/// <summary>
		/// Load the specified scene and merge it into the provided destination scene.
		/// </summary>
		/// <param name="scene">Scene struct</param>
		/// <param name="destinationScene">Destination scene (scene to merge into)</param>
		public static void LoadAndMerge (SceneStruct scene, Scene destinationScene) {
			new Loader ().Load (scene.sceneName, destinationScene, () => {});
		}

		/// <summary>
		/// Load the specified scene and merge it into the provided destination scene.
		/// </summary>
		/// <param name="scene">Scene struct</param>
		/// <param name="destinationScene">Destination scene (scene to merge into)</param>
		/// <param name="onSceneLoaded">On scene load callback.</param>
		public static void LoadAndMerge (SceneStruct scene, Scene destinationScene, System.Action onSceneLoaded) {
			new Loader ().Load (scene.sceneName, destinationScene, onSceneLoaded);
		}

		/// <summary>
		/// Load the specified scene and merge it into the provided destination scene.
		/// </summary>
		/// <param name="scene">Scene struct</param>
		/// <param name="destinationScene">Destination scene (scene to merge into)</param>
		/// <param name="onSceneLoaded">On scene load callback which provides the merged scene.</param>
		public static void LoadAndMerge (SceneStruct scene, Scene destinationScene, System.Action<Scene> onSceneLoaded) {
			new Loader ().Load (scene.sceneName, destinationScene, onSceneLoaded);
		}

		/// <summary>
		/// Load the specified scene and merge it into the provided destination scene.
		/// </summary>
		/// <param name="scene">Scene struct</param>
		/// <param name="destinationScene">Destination scene struct (scene to merge into)</param>
		public static void LoadAndMerge (SceneStruct scene, SceneStruct destinationScene) {
			// The destination is resolved by name before loading starts, so it must already be
			// loaded or the merge target will be an invalid scene.
			new Loader ().Load (scene.sceneName, destinationScene.sceneName, () => {});
		}

		/// <summary>
		/// Load the specified scene and merge it into the provided destination scene.
		/// </summary>
		/// <param name="scene">Scene struct</param>
		/// <param name="destinationScene">Destination scene struct (scene to merge into)</param>
		/// <param name="onSceneLoaded">On scene load callback.</param>
		public static void LoadAndMerge (SceneStruct scene, SceneStruct destinationScene, System.Action onSceneLoaded) {
			new Loader ().Load (scene.sceneName, destinationScene.sceneName, onSceneLoaded);
		}

		/// <summary>
		/// Load the specified scene and merge it into the provided destination scene.
		/// </summary>
		/// <param name="scene">Scene struct</param>
		/// <param name="destinationScene">Destination scene struct (scene to merge into)</param>
		/// <param name="onSceneLoaded">On scene load callback which provides the merged scene.</param>
		public static void LoadAndMerge (SceneStruct scene, SceneStruct destinationScene, System.Action<Scene> onSceneLoaded) {
			new Loader ().Load (scene.sceneName, destinationScene.sceneName, onSceneLoaded);
		}

		/// <summary>
		/// Loads the a scene from its struct.
		/// </summary>
		/// <param name="scene">Scene.</param>
		/// <param name="onSceneLoaded">On scene loaded.</param>
		/// <param name="loadMode">Load mode.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static void Load<T> (SceneStruct scene, System.Action<T> onSceneLoaded, LoadSceneMode loadMode = LoadSceneMode.Additive) where T : Component {
			// Merging is not done here; the scene stays separate unless loadMode and later code
			// say otherwise.
			new Loader<T> ().Load (scene.sceneName, onSceneLoaded, loadMode);
		}

		/// <summary>
		/// Loads the a scene from its struct.
		/// </summary>
		/// <param name="scene">Scene.</param>
		/// <param name="onSceneLoaded">On scene loaded.</param>
		/// <param name="loadMode">Load mode.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static void Load<T> (SceneStruct scene, System.Action<T, Scene> OnSceneLoaded, LoadSceneMode loadMode = LoadSceneMode.Additive) where T : Component {
			new Loader<T> ().Load (scene.sceneName, OnSceneLoaded, loadMode);
		}

		/// <summary>
		/// Load the specified scene and merge it into the currently active scene.
		/// </summary>
		/// <param name="scene">Scene struct</param>
		/// <param name="onSceneLoaded">On scene load callback which provides the merged scene.</param>
		public static void LoadAndMerge<T> (SceneStruct scene, System.Action<T> onSceneLoaded) where T : Component {
			new Loader<T> ().Load (scene.sceneName, SceneManager.GetActiveScene (), onSceneLoaded);
		}

		/// <summary>
		/// Load the specified scene and merge it into the currently active scene.
		/// </summary>
		/// <param name="scene">Scene struct</param>
		/// <param name="onSceneLoaded">On scene load callback which provides the merged scene.</param>
		public static void LoadAndMerge<T> (SceneStruct scene, System.Action<T, Scene> onSceneLoaded) where T : Component {
			new Loader<T> ().Load (scene.sceneName, SceneManager.GetActiveScene (), onSceneLoaded);
		}

		/// <summary>
		/// Load the specified scene and merge it into the provided destination scene.
		/// </summary>
		/// <param name="scene">Scene struct</param>
		/// <param name="destinationScene">Destination scene struct (scene to merge into)</param>
		/// <param name="onSceneLoaded">On scene load callback.</param>
		public static void LoadAndMerge<T> (SceneStruct scene, SceneStruct destinationScene, System.Action<T> onSceneLoaded) where T : Component {
			new Loader<T> ().Load (scene.sceneName, destinationScene.sceneName, onSceneLoaded);
		}

		/// <summary>
		/// Load the specified scene and merge it into the provided destination scene.
		/// </summary>
		/// <param name="scene">Scene struct</param>
		/// <param name="destinationScene">Destination scene struct (scene to merge into)</param>
		/// <param name="onSceneLoaded">On scene load callback which provides the merged scene.</param>
		public static void LoadAndMerge<T> (SceneStruct scene, SceneStruct destinationScene, System.Action<T, Scene> onSceneLoaded) where T : Component {
			new Loader<T> ().Load (scene.sceneName, destinationScene.sceneName, onSceneLoaded);
		}

		/// <summary>
		/// Load the specified scene and merge it into the provided destination scene.
		/// </summary>
		/// <param name="scene">Scene struct</param>
		/// <param name="destinationScene">Destination scene (scene to merge into)</param>
		/// <param name="onSceneLoaded">On scene load callback.</param>
		public static void LoadAndMerge<T> (SceneStruct scene, Scene destinationScene, System.Action<T> onSceneLoaded) where T : Component {
			new Loader<T> ().Load (scene.sceneName, destinationScene, onSceneLoaded);
		}

		/// <summary>
		/// Load the specified scene and merge it into the provided destination scene.
		/// </summary>
		/// <param name="scene">Scene struct</param>
		/// <param name="destinationScene">Destination scene (scene to merge into)</param>
		/// <param name="onSceneLoaded">On scene load callback which provides the merged scene.</param>
		public static void LoadAndMerge<T> (SceneStruct scene, Scene destinationScene, System.Action<T, Scene> onSceneLoaded) where T : Component {
			new Loader<T> ().Load (scene.sceneName, destinationScene, onSceneLoaded);
		}

		/// <summary>
		/// Disables KiloBehaviours on the specified GameObject.
		/// </summary>
		/// <param name="rootObject">Root object.</param>
		static private void DisableKilobehaviours (GameObject rootObject) {
			// Passing true includes inactive children, so behaviours under already disabled
			// objects are still visited.
			KiloBehaviour[] behaviours = rootObject.GetComponentsInChildren<KiloBehaviour> (true);
			for (int i = 0; i < behaviours.Length; i++) {
				KiloBehaviour behaviour = behaviours[i];
				// Only the behaviour's own GameObject is deactivated; its siblings and parent stay
				// active.
				if (behaviour.IsDisabledOnLoad) behaviour.gameObject.SetActive (false);
			}
		}

		/// <summary>
		/// Loader that also provides a reference a Component on any root object of the scene.
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		private class Loader<T> where T : Component {
			/// <summary>
			/// Held so OnSceneLoaded can ignore sceneLoaded events raised for other scenes.
			/// </summary>
			private string sceneName;
			/// <summary>
			/// Null means no merge; any assigned Scene, even an invalid one, is treated as a merge
			/// request.
			/// </summary>
			private System.Nullable<Scene> destinationScene;
			private System.Action<T, Scene> callback;

			/// <summary>
			/// Load the specified scene providing a reference to a Component one any of its root objects.
			/// </summary>
			/// <param name="sceneName">Scene name</param>
			/// <param name="loadCallback">On scene load callback</param>
			/// <param name="loadMode">Scene load mode</param>
			public void Load (string sceneName, System.Action<T> loadCallback, LoadSceneMode loadMode = LoadSceneMode.Additive) {
				// Wraps the one-argument callback so OnSceneLoaded has a single delegate shape to
				// call; a null user callback is tolerated.
				callback = (T c, Scene s) => { if (loadCallback != null) loadCallback (c); };
				DoLoad (sceneName, loadMode);
			}

			/// <summary>
			/// Load the specified scene providing a reference to a Component one any of its root objects and providing the loaded scene.
			/// </summary>
			/// <param name="sceneName">Scene name</param>
			/// <param name="loadCallback">On scene load callback</param>
			/// <param name="loadMode">Scene load mode</param>
			public void Load (string sceneName, System.Action<T, Scene> loadCallback, LoadSceneMode loadMode = LoadSceneMode.Additive) {
				callback = loadCallback;
				DoLoad (sceneName, loadMode);
			}

			/// <summary>
			/// Load the specified scene and merge it into the provided destination scene providing a reference to a Component one any of its root objects..
			/// </summary>
			/// <param name="sceneName">Scene name</param>
			/// <param name="destinationSceneName">Destination scene name (the scene to merge into)</param>
			/// <param name="loadCallback">On scene load callback</param>
			public void Load (string sceneName, string destinationSceneName, System.Action<T> loadCallback) {
				Load (sceneName, SceneManager.GetSceneByName (destinationSceneName), loadCallback);
			}

			/// <summary>
			/// Load the specified scene and merge it into the provided destination scene providing a reference to a Component one any of its root objects and providing the merged scene.
			/// </summary>
			/// <param name="sceneName">Scene name</param>
			/// <param name="destinationSceneName">Destination scene name (the scene to merge into)</param>
			/// <param name="loadCallback">On scene load callback</param>
			public void Load (string sceneName, string destinationSceneName, System.Action<T, Scene> loadCallback) {
				Load (sceneName, SceneManager.GetSceneByName (destinationSceneName), loadCallback);
			}

			/// <summary>
			/// Load the specified scene and merge it into the provided destination scene providing a reference to a Component one any of its root objects.
			/// </summary>
			/// <param name="sceneName">Scene name</param>
			/// <param name="destinationScene">Destination scene (the scene to merge into)</param>
			/// <param name="loadCallback">On scene load callback</param>
			public void Load (string sceneName, Scene destinationScene, System.Action<T> loadCallback) {
				callback = (T c, Scene s) => { if (loadCallback != null) loadCallback (c); };
				// Setting the destination is what turns this load into a load-and-merge; the other
				// Load overloads leave it null.
				this.destinationScene = destinationScene;
				// Merging needs both scenes open at once, so this path is always additive
				// regardless of caller intent.
				DoLoad (sceneName, LoadSceneMode.Additive);
			}

			/// <summary>
			/// Load the specified scene and merge it into the provided destination scene providing a reference to a Component one any of its root objects and providing the merged scene.
			/// </summary>
			/// <param name="sceneName">Scene name</param>
			/// <param name="destinationScene">Destination scene (the scene to merge into)</param>
			/// <param name="loadCallback">On scene load callback</param>
			public void Load (string sceneName, Scene destinationScene, System.Action<T, Scene> loadCallback) {
				callback = loadCallback;
				this.destinationScene = destinationScene;
				DoLoad (sceneName, LoadSceneMode.Additive);
			}

			private void DoLoad (string sceneName, LoadSceneMode loadMode) {
				this.sceneName = sceneName;

				// Subscribe before LoadScene so the event cannot fire before the handler is
				// attached.
				SceneManager.sceneLoaded += OnSceneLoaded;
				SceneManager.LoadScene (sceneName, loadMode);
			}

			private void OnSceneLoaded (Scene scene, LoadSceneMode loadMode) {
				// Any scene loaded in the meantime with a different name is skipped and the
				// handler stays subscribed.
				if (scene.name != sceneName) return;

				// Unsubscribing on the first match makes the handler run once; a second load of
				// the same name is not seen by this instance.
				SceneManager.sceneLoaded -= OnSceneLoaded;

				T component = null;
				GameObject[] objects = scene.GetRootGameObjects ();
				foreach (GameObject rootObject in objects) {
					// Searches root objects in order and stops at the first match, so with several
					// candidates the one under the earliest root wins.
					component = rootObject.GetComponentInChildren<T> (true);
					if (component)
						break;
				}

				// A missing component is only logged; the callback still runs and receives null.
				if (!component)
					Kilogger.Warn ("LEVEL LOADER :: THERE IS NO COMPONENT OF TYPE " + typeof(T) + " IN LOADED SCENE");

				// Roots are read again; the component search does not change them, so this matches
				// the earlier list.
				objects = scene.GetRootGameObjects ();
				for (int i = 0; i < objects.Length; i++) {
					// Disabling happens before the merge, while the roots still belong to the
					// loaded scene.
					DisableKilobehaviours (objects [i]);
				}

				if (destinationScene != null) {
					// After merging, the loaded scene is emptied into the destination, so the
					// callback is given the destination.
					SceneManager.MergeScenes (scene, (Scene)destinationScene);
					scene = (Scene)destinationScene;
				}

				// The component found before the merge is still valid, since merging moves objects
				// rather than recreating them.
				if (callback != null) callback (component, scene);
			}
		}

		/// <summary>
		/// A simple scene loader with optional callbacks and an optional merge into a destination scene.
		/// </summary>
		private class Loader {
			private System.Action callback;
			private string sceneName;
			/// <summary>
			/// Only one of callback and sceneCallback is set per Load call; OnSceneLoaded calls
			/// whichever is non-null.
			/// </summary>
			private System.Action<Scene> sceneCallback;
			private System.Nullable<Scene> destinationScene;

			/// <summary>
			/// Load the specified scene.
			/// </summary>
			/// <param name="sceneName">Scene name</param>
			/// <param name="callback">On scene load callback</param>
			/// <param name="loadMode">Scene load mode</param>
			public void Load (string sceneName, System.Action callback, LoadSceneMode loadMode = LoadSceneMode.Additive) {
				this.callback = callback;
				DoLoad (sceneName, loadMode);
			}

			/// <summary>
			/// Load the specified scene and provide the loaded scene.
			/// </summary>
			/// <param name="sceneName">Scene name</param>
			/// <param name="callback">On scene load callback</param>
			/// <param name="loadMode">Scene load mode</param>
			public void Load (string sceneName, System.Action<Scene> callback, LoadSceneMode loadMode = LoadSceneMode.Additive) {
				sceneCallback = callback;
				DoLoad (sceneName, loadMode);
			}

			/// <summary>
			/// Loads the specified scene and merges it into the provided destination scene.
			/// </summary>
			/// <param name="sceneName">Scene name</param>
			/// <param name="destinationSceneName">Destination scene name</param>
			/// <param name="callback">On scene load callback</param>
			public void Load (string sceneName, string destinationSceneName, System.Action callback) {
				Load (sceneName, SceneManager.GetSceneByName (destinationSceneName), callback);
			}

			/// <summary>
			/// Loads the specified scene and merges it into the provided destination scene provide the merged scene.
			/// </summary>
			/// <param name="sceneName">Scene name</param>
			/// <param name="destinationSceneName">Destination scene name</param>
			/// <param name="callback">On scene load callback</param>
			public void Load (string sceneName, string destinationSceneName, System.Action<Scene> callback) {
				Load (sceneName, SceneManager.GetSceneByName (destinationSceneName), callback);
			}

			/// <summary>
			/// Loads the specified scene and merges it into the provided destination scene.
			/// </summary>
			/// <param name="sceneName">Scene name</param>
			/// <param name="destinationScene">Destination scene</param>
			/// <param name="callback">On scene load callback</param>
			public void Load (string sceneName, Scene destinationScene, System.Action callback) {
				this.callback = callback;
				this.destinationScene = destinationScene;
				DoLoad (sceneName, LoadSceneMode.Additive);
			}

			/// <summary>
			/// Loads the specified scene and merges it into the provided destination scene providing the final merged scene.
			/// </summary>
			/// <param name="sceneName">Scene name</param>
			/// <param name="destinationScene">Destination scene</param>
			/// <param name="callback">On scene load callback</param>
			public void Load (string sceneName, Scene destinationScene, System.Action<Scene> callback) {
				sceneCallback = callback;
				this.destinationScene = destinationScene;
				DoLoad (sceneName, LoadSceneMode.Additive);
			}

			private void DoLoad (string sceneName, LoadSceneMode loadMode) {
				this.sceneName = sceneName;

				SceneManager.sceneLoaded += OnSceneLoaded;
				SceneManager.LoadScene (sceneName, loadMode);
			}

			private void OnSceneLoaded (Scene scene, LoadSceneMode loadMode) {
				// Other scenes loaded meanwhile are ignored and the subscription is kept until the
				// named scene arrives.
				if (scene.name != sceneName) return;

				SceneManager.sceneLoaded -= OnSceneLoaded;

				GameObject[] objects = scene.GetRootGameObjects ();
				for (int i = 0; i < objects.Length; i++) {
					DisableKilobehaviours (objects [i]);
				}

				if (destinationScene != null) {
					SceneManager.MergeScenes (scene, (Scene)destinationScene);
					scene = (Scene)destinationScene;
				}

				// When both were somehow set, the scene-taking callback runs before the
				// parameterless one.
				if (sceneCallback != null) sceneCallback (scene);
				if (callback != null) callback ();
			}
		}
	}
}
