/*
 * Loads one scene by name and calls back once Unity reports that scene as loaded. Each public
 * overload makes a fresh private loader. The loader stores the name and callback, subscribes to
 * SceneManager.sceneLoaded and then starts the load, and the subscription keeps it alive until the
 * matching scene arrives. The generic form also looks in the loaded scene for a component of type
 * T and passes it on. If LoadScene throws, the callback still runs, with default(Scene) or null
 * standing in for the result.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using quarefen.core;

namespace quarefen.scenesmanagement {
	public class SceneLoader {
		
		/// <summary>
		/// Additive is the default mode, so the scene is added beside the open scenes unless Single
		/// is passed.
		/// </summary>
		public static void Load(SceneStruct scene, Action onSceneLoaded, LoadSceneMode loadMode = LoadSceneMode.Additive) {
			new Loader().Load (scene.sceneName, onSceneLoaded, loadMode);
		}

		public static void Load(SceneStruct scene, Action<Scene> onSceneLoaded, LoadSceneMode loadMode = LoadSceneMode.Additive) {
			new Loader().Load (scene.sceneName, onSceneLoaded, loadMode);
		}
			
		public static void Load<T>(SceneStruct scene, Action<T> onSceneLoaded, LoadSceneMode loadMode = LoadSceneMode.Additive) where T : Component  {
			new Loader<T>().Load (scene.sceneName, onSceneLoaded, loadMode);
		}

		/// <summary>
		/// Serves both the plain callback and the Scene callback. Each instance sets only one of
		/// the two fields, and OnSceneLoaded calls whichever one is not null.
		/// </summary>
		private class Loader {
			Action callback;
			private string sceneName;

			private Action<Scene> sceneCallback;

			public Loader() {
			}

			public void Load(string sceneName, Action callback, LoadSceneMode loadMode = LoadSceneMode.Additive) {
				this.callback = callback;
				this.sceneName = sceneName;
				SceneManager.sceneLoaded += OnSceneLoaded;
				// On a thrown load error the handler is removed and the callback still runs so
				// callers are not left waiting.
				try {
					SceneManager.LoadScene(sceneName, loadMode);
				} catch(Exception e) {
					Kilogger.Error(e);
					Kilogger.Info("SCENE LOADER :: ERROR WHEN LOADING SCENE " + this.sceneName + " WAS CATCHED");
					SceneManager.sceneLoaded -= OnSceneLoaded;
					if (callback != null) {
						callback();
					}
				}
			}

			public void Load(string sceneName, Action<Scene> callback, LoadSceneMode loadMode = LoadSceneMode.Additive) {
				this.sceneCallback = callback;
				this.sceneName = sceneName;
				SceneManager.sceneLoaded += OnSceneLoaded;
				try {
					SceneManager.LoadScene(sceneName, loadMode);

				} catch (Exception e) {
					Kilogger.Error(e);
					Kilogger.Info("SCENE LOADER :: ERROR WHEN LOADING SCENE " + this.sceneName + " WAS CATCHED");
					SceneManager.sceneLoaded -= OnSceneLoaded;
					if (callback != null) {
						// A failed load passes default(Scene) instead of a loaded scene.
						callback(default(Scene));
					}
				}
			}

			private void OnSceneLoaded(Scene scene, LoadSceneMode loadMode) {
				// Scenes with other names that load meanwhile are ignored, and the loader keeps
				// waiting.
				if (scene.name != sceneName) {
					return;
				}
				// Unsubscribing before the callback runs means a callback that loads the same
				// scene again does not trigger this loader a second time.
				SceneManager.sceneLoaded -= OnSceneLoaded;

				if (sceneCallback != null) {
					sceneCallback(scene);
				}

				if (callback != null) {
					callback();
				}

			}
		}

		/// <summary>
		/// Works like Loader, but hands the callback the first component of type T found in the
		/// loaded scene.
		/// </summary>
		private class Loader<T> where T : Component {
			Action<T> callback;
			private string sceneName;

			public Loader() {
			}

			public void Load(string sceneName, Action<T> callback, LoadSceneMode loadMode = LoadSceneMode.Additive) {
				this.callback = callback;
				this.sceneName = sceneName;
				SceneManager.sceneLoaded += OnSceneLoaded;
				try {
					SceneManager.LoadScene(sceneName, loadMode);
				} catch (Exception e) {
					Kilogger.Error(e);
					Kilogger.Info("SCENE LOADER :: ERROR WHEN LOADING SCENE " + this.sceneName + " WAS CATCHED");
					SceneManager.sceneLoaded -= OnSceneLoaded;
					if (callback != null) {
						callback(null);
					}
				}
			}

			private void OnSceneLoaded(Scene scene, LoadSceneMode loadMode) {
				if (scene.name != sceneName) {
					return;
				}
				SceneManager.sceneLoaded -= OnSceneLoaded;
				T t = null;
				// Goes through the root objects in order and also finds components on inactive
				// children, stopping at the first match. If several objects hold a T, the one
				// under the earliest root wins.
				foreach (GameObject go in scene.GetRootGameObjects ()) {
					t = go.GetComponentInChildren<T> (true);
					if (t) 
						break;
				}

				// After this warning the callback still runs, with null. Callers therefore get
				// null both when no T exists and when the load threw.
				if (!t) {
					Kilogger.Warn("LEVEL LOADER :: THERE IS NO COMPONENT OF TYPE " + typeof(T) + " IN LOADED SCENE");
				}

				if (callback != null) {
					callback(t);
				}
			}
		}

	}
}
