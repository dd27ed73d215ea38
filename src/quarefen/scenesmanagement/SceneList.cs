/*
 * A ScriptableObject asset holds an ordered list of scenes and loads its enabled scenes as one
 * group. Load checks the list and then creates a private loader. The loader subscribes to
 * SceneManager.sceneLoaded and starts every load. It then marks each enabled item when a scene
 * with that item's name arrives, and makes the main-scene item's scene active. Once every enabled
 * item is marked, it unsubscribes and runs the optional callback. The static event's reference to
 * the loader keeps it alive until then.
 */
using System.Collections.Generic;
using UnityEngine;
using quarefen.tools;
using UnityEngine.SceneManagement;
using System;

namespace quarefen.scenesmanagement {
	/// <summary>
	/// One list entry. Only entries with enabled set are loaded, and isMainScene makes that scene
	/// the active scene once it has loaded.
	/// </summary>
	[Serializable]
	public class SceneItem {
		public string scene;
		public bool enabled;
		public bool isMainScene;
	}

	[CreateAssetMenu(menuName = "scene management/scene list")]
	[Serializable]
	public class SceneList : ScriptableObject {

		[Header("Loading")]
        public bool loadAdditive;

		[SerializeField, HideInInspector]
		public List<SceneItem> scenesToLoad = new List<SceneItem>();
        /// <summary>
        /// False for an empty list or for a list with no enabled item. Load refuses such lists, so
        /// the loader never waits on nothing.
        /// </summary>
        public bool HasScenesToLoad {
            get {
				if(scenesToLoad.Count == 0) {
					return false;
                }

				foreach(SceneItem si in scenesToLoad) {
					if (si.enabled) {
						return true;
                    }
                }
				return false;
            }
        }

		public static void Load(SceneList sceneList, bool loadAsync) {
			Load(sceneList, loadAsync, null);
        }

		/// <summary>
		/// On a null list, or a list with no enabled scene, this logs a warning and returns:
		/// nothing loads and onSceneListLoaded is never called.
		/// </summary>
		public static void Load(SceneList sceneList, bool loadAsync, Action onSceneListLoaded) {
			if (sceneList == null) {
				Kilogger.Warn("trying to load a null scene list, aborted");
				return;
			}

			if (!sceneList.HasScenesToLoad) {
				Kilogger.Warn("trying to load an empty scene list, aborted");
				return;
			}

			SceneListLoader loader = new SceneListLoader(sceneList, onSceneListLoaded);
			loader.Load(loadAsync);
		}


		private class SceneListLoader {
			private SceneList sceneList;
			private Dictionary<SceneItem, bool> scenesToLoad;
			private Action loadedCallback;

			/// <summary>
			/// Subscribing in the constructor, before Load starts any load, means no sceneLoaded
			/// event from these loads can arrive unheard.
			/// </summary>
			public SceneListLoader(SceneList sceneList, Action loadedCallback) {
				SceneManager.sceneLoaded += OnSceneLoaded;
				this.sceneList = sceneList;
				scenesToLoad = new Dictionary<SceneItem, bool>();
				foreach(SceneItem item in sceneList.scenesToLoad) {
					if (item.enabled) {
						scenesToLoad.Add(item, false);
					}
				}
				this.loadedCallback = loadedCallback;
			}

			/// <summary>
			/// True once every enabled item is marked loaded. An empty dictionary would also count
			/// as true, but Load never builds a loader for such a list.
			/// </summary>
			private bool AreAllSceneLoaded {
				get {
					foreach(KeyValuePair<SceneItem, bool> item in scenesToLoad) {
						if (!item.Value) {
							return false;
                        }
					}
					return true;
				}
			}

			public void Load(bool loadAsync) {
				bool first = true;
				foreach (KeyValuePair<SceneItem, bool> item in scenesToLoad) {

					SceneItem si = item.Key;
					// The first scene loads Single, replacing the open scenes, unless loadAdditive
					// is set, and every later scene loads Additive. For example, with loadAdditive
					// false and scenes A then B, A replaces what is open and B is added beside it.
					bool additive = first && sceneList.loadAdditive || !first;
					first = false;

					LoadSceneMode loadMode = additive ? LoadSceneMode.Additive : LoadSceneMode.Single;

					if (loadAsync) {
						SceneManager.LoadSceneAsync(si.scene, loadMode);
					} else {
						SceneManager.LoadScene(si.scene, loadMode);
					}
				}
			}

			private void OnSceneLoaded(Scene s, LoadSceneMode loadMode) {
				// Matches by scene name, so this also fires for unrelated scenes loaded meanwhile;
				// such a scene finds no item here and is passed over.
				SceneItem item = sceneList.scenesToLoad.Find(si => (si.scene == s.name));
				if (item == null) {
					return;
				}
				if (item.isMainScene) {
					SceneManager.SetActiveScene(s);
                }
				// Marks this item's scene as arrived. The completion check below needs one such
				// mark for every enabled item.
				scenesToLoad[item] = true;

				// The callback runs only after the last enabled scene arrives, in whatever order
				// the async loads finish.
				if (AreAllSceneLoaded) {
					SceneManager.sceneLoaded -= OnSceneLoaded;
					loadedCallback?.Invoke();
				}
			}
		}

    }
}
