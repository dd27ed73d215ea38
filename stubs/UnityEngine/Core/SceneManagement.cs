// Stand-in for UnityEngine.SceneManagement: Scene, SceneManager (scenes built by the start program's scene builders, see Engine), LoadSceneMode.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene : IEquatable<Scene> {
		readonly int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }
		Engine.SceneData Data { get { return m_Handle != 0 && Engine.scenes.TryGetValue(m_Handle, out Engine.SceneData sd) ? sd : null; } }

		public int handle { get { return m_Handle; } }
		public string name { get { return Data?.name; } }
		/// <summary>
		/// The path is always built from the scene name under Assets/Scenes in this stub, while
		/// Unity gives the path of the scene asset itself.
		/// </summary>
		public string path { get { return Data == null ? "" : "Assets/Scenes/" + Data.name + ".unity"; } }
		public int buildIndex { get { return Data?.buildIndex ?? -1; } }
		public bool isLoaded { get { return Data?.loaded ?? false; } }
		public int rootCount { get { return Engine.Roots(m_Handle).Count; } }
		public bool IsValid() { return Data != null && Data.loaded; }
		public GameObject[] GetRootGameObjects() { return Engine.Roots(m_Handle).ToArray(); }
		public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(Engine.Roots(m_Handle)); }

		public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
		public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
		public override bool Equals(object other) { return other is Scene s && s.m_Handle == m_Handle; }
		public override int GetHashCode() { return m_Handle; }
		public override string ToString() { return name; }
	}

	/// <summary>A load asked for now is done at the start of the next frame; an async one a frame later.</summary>
	public static class SceneManager {
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;
		internal static Delegate LoadedHandlers { get { return sceneLoaded; } }
		internal static Delegate UnloadedHandlers { get { return sceneUnloaded; } }
		internal static Delegate ActiveChangedHandlers { get { return activeSceneChanged; } }
		internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }

		/// <summary>Calls each handler; an exception is logged and the others still run.</summary>
		internal static void Raise(Delegate handlers, params object[] args) {
			if (handlers == null) return;
			foreach (Delegate h in handlers.GetInvocationList()) {
				try {
					h.DynamicInvoke(args);
				} catch (TargetInvocationException e) {
					Debug.LogException(e.InnerException ?? e);
				}
			}
		}

		public static int sceneCount { get { return Engine.loadedScenes.Count; } }
		public static int sceneCountInBuildSettings { get { return Engine.SceneBuilders.Count; } }
		public static Scene GetActiveScene() { return new Scene(Engine.activeScene?.handle ?? 0); }
		public static bool SetActiveScene(Scene scene) {
			Engine.SceneData sd = Find(s => s.handle == scene.handle);
			if (sd == null) return false;
			Engine.SetActiveScene(sd);
			return true;
		}
		public static Scene GetSceneAt(int index) { return new Scene(Engine.loadedScenes[index].handle); }
		public static Scene GetSceneByName(string name) { return new Scene(Find(s => s.name == name || "Assets/Scenes/" + s.name + ".unity" == name)?.handle ?? 0); }
		public static Scene GetSceneByBuildIndex(int buildIndex) { return new Scene(Find(s => s.buildIndex == buildIndex)?.handle ?? 0); }
		static Engine.SceneData Find(Predicate<Engine.SceneData> match) { return Engine.loadedScenes.Find(match); }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestSceneWork(() => Engine.LoadSceneNow(sceneName, mode), 1); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(Engine.SceneNameAt(sceneBuildIndex), mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.RequestSceneWork(() => Engine.LoadSceneNow(sceneName, mode), 2); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(Engine.SceneNameAt(sceneBuildIndex), LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(Engine.SceneNameAt(sceneBuildIndex), mode); }

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }
		public static AsyncOperation UnloadSceneAsync(Scene scene) {
			Engine.SceneData sd = Find(s => s.handle == scene.handle);
			if (sd == null) {
				Debug.LogError("Scene to unload is invalid");
				return null;
			}
			return Engine.RequestSceneWork(() => Engine.UnloadSceneNow(sd), 1);
		}

		/// <summary>Moves the source scene's objects into the destination scene; the source scene is gone.</summary>
		public static void MergeScenes(Scene sourceScene, Scene destinationScene) {
			Engine.SceneData src = Find(s => s.handle == sourceScene.handle), dst = Find(s => s.handle == destinationScene.handle);
			if (src == null || dst == null || src == dst) {
				Debug.LogError("MergeScenes: both scenes must be loaded and different.");
				return;
			}
			Engine.MergeScenes(src, dst);
		}

		public static void MoveGameObjectToScene(GameObject go, Scene scene) {
			// A child object or a scene that is not loaded is skipped here with no message, where
			// Unity throws an ArgumentException.
			if (go.transform.parent == null && scene.IsValid()) go.m_SceneHandle = scene.handle;
		}
	}
}
