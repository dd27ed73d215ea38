// Stand-in for UnityEngine (engine core): Engine, the runtime the start program drives: frame loop in Unity's order,
// object lifecycle messages, coroutines, destruction, scene loading from registered scene builders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class Engine {
		/// <summary>Simulated seconds per frame (60 frames a second).</summary>
		public static float FrameTime = 1f / 60f;
		/// <summary>Where Debug.Log and the start program write their lines.</summary>
		public static TextWriter Output = Console.Out;
		/// <summary>Scene content by scene name: the builder creates the scene's root objects (they belong to that scene).
		/// The build index of a scene is its position in this registry.</summary>
		public static readonly Dictionary<string, Action<Scene>> SceneBuilders = new Dictionary<string, Action<Scene>>();
		/// <summary>Application.Quit was called (or the start program quit).</summary>
		public static bool QuitRequested { get; internal set; }
		/// <summary>The quit sequence ran (OnApplicationQuit, PlayerPrefs saved, objects destroyed).</summary>
		public static bool HasQuit { get; private set; }

		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
		static readonly List<Behaviour> pendingStart = new List<Behaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, double>> delayedDestroy = new List<KeyValuePair<Object, double>>();
		static readonly HashSet<Object> dying = new HashSet<Object>(ReferenceEqualityComparer.Instance);
		static readonly List<AsyncOperation> sceneRequests = new List<AsyncOperation>();
		internal static int suspendAwake;
		internal static bool inFixedUpdate;

		// ---------------------------------------------------------------- frame loop
		/// <summary>Runs one frame: scene loads, Start, fixed steps (FixedUpdate, physics, WaitForFixedUpdate),
		/// Update, coroutines, LateUpdate, end of frame, destruction.</summary>
		public static void Step() {
			if (QuitRequested) { Quit(); return; }
			// Every frame advances time by exactly the FrameTime passed here, while in Unity
			// deltaTime comes from the real time the previous frame took, so frame timing here is
			// always even.
			Time.NewFrame(FrameTime);
			Input.NewFrame();
			ProcessSceneRequests();
			RunStarts();
			while (Time.m_FixedTime + Time.fixedDeltaTime <= Time.m_Time + 1e-6) {
				Time.m_FixedTime += Time.fixedDeltaTime;
				inFixedUpdate = true;
				try {
					Dispatch(Msg.FixedUpdate);
					Physics.Simulate(Time.fixedDeltaTime);
					RunCoroutines(Wait.Fixed);
				} finally {
					inFixedUpdate = false;
				}
			}
			RunStarts();
			Dispatch(Msg.Update);
			RunCoroutines(Wait.NextFrame);
			Dispatch(Msg.LateUpdate);
			RunCoroutines(Wait.EndOfFrame);
			ProcessDestroys();
			if (QuitRequested) Quit();
		}

		/// <summary>Runs frames for that many simulated seconds (stops early on quit).</summary>
		public static void Run(float seconds) {
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
			if (QuitRequested) Quit();
		}

		/// <summary>The app goes to the background (true) or comes back (false): OnApplicationFocus and OnApplicationPause.</summary>
		public static void SendApplicationPause(bool paused) {
			if (paused) { Broadcast("OnApplicationFocus", false); Broadcast("OnApplicationPause", true); }
			else { Broadcast("OnApplicationPause", false); Broadcast("OnApplicationFocus", true); }
		}

		/// <summary>Calls the method by name on every enabled Behaviour of an active object that declares it.</summary>
		public static void Broadcast(string message, params object[] args) {
			foreach (Behaviour b in behaviours.ToArray()) {
				if (!b.m_Live || b.m_Destroyed) continue;
				MethodInfo m = FindMethod(b.GetType(), message, args.Length) ?? (args.Length > 0 ? FindMethod(b.GetType(), message, 0) : null);
				if (m != null) Invoke(b, m, m.GetParameters().Length == args.Length ? args : null);
			}
		}

		/// <summary>The quit sequence, once: OnApplicationQuit, PlayerPrefs saved, every object destroyed (OnDisable, OnDestroy).</summary>
		public static void Quit() {
			if (HasQuit) return;
			HasQuit = true;
			QuitRequested = true;
			Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
			foreach (GameObject go in gameObjects.ToArray()) {
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
			}
		}

		/// <summary>Forgets everything (objects without messages, scenes, time, input, caches) for a fresh run in the same process.</summary>
		public static void Reset() {
			foreach (GameObject go in gameObjects) {
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
			}
			foreach (ScriptableObject so in assets) so.m_Destroyed = true;
			gameObjects.Clear(); behaviours.Clear(); assets.Clear(); pendingStart.Clear(); coroutines.Clear();
			destroyQueue.Clear(); delayedDestroy.Clear(); dying.Clear(); sceneRequests.Clear();
			scenes.Clear(); loadedScenes.Clear();
			activeScene = buildingScene = ddolScene = prefabScene = null;
			suspendAwake = 0;
			inFixedUpdate = false;
			QuitRequested = HasQuit = false;
			Time.Reset();
			Input.Reset();
			Resources.ClearCache();
			PlayerPrefs.Reload();
			SceneManager.ClearEvents();
		}

		// ---------------------------------------------------------------- messages
		internal enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy }
		static readonly string[] msgNames = Enum.GetNames(typeof(Msg));
		static readonly Dictionary<Type, MethodInfo[]> msgCache = new Dictionary<Type, MethodInfo[]>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>The method of that name and parameter count on the type or its bases, private ones included (the most derived wins).</summary>
		internal static MethodInfo FindMethod(Type type, string name, int paramCount) {
			var key = (type, name, paramCount);
			if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount) { found = m; break; }
				}
			}
			return methodCache[key] = found;
		}

		static MethodInfo Message(Behaviour b, Msg msg) {
			Type t = b.GetType();
			if (!msgCache.TryGetValue(t, out MethodInfo[] ms)) {
				ms = new MethodInfo[msgNames.Length];
				for (int i = 0; i < ms.Length; i++) ms[i] = FindMethod(t, msgNames[i], 0);
				msgCache[t] = ms;
			}
			return ms[(int)msg];
		}

		/// <summary>Calls the method; an exception is logged (as Unity does) and the run goes on.</summary>
		internal static object Invoke(object target, MethodInfo m, object[] args) {
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		static object Send(Behaviour b, Msg msg) {
			MethodInfo m = Message(b, msg);
			return m == null ? null : Invoke(b, m, null);
		}

		static void Dispatch(Msg msg) {
			foreach (Behaviour b in behaviours.ToArray()) {
				if (b.m_Started && b.m_Live && !b.m_Destroyed) Send(b, msg);
			}
		}

		static void RunStarts() {
			while (pendingStart.Count > 0) {
				Behaviour[] list = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (Behaviour b in list) {
					if (b.m_Started || b.m_Destroyed || !b.m_Live || QueuedForDestroy(b)) continue;
					b.m_Started = true;
					if (Send(b, Msg.Start) is IEnumerator routine && b is MonoBehaviour mb) StartCoroutine(mb, routine, null);
				}
			}
		}

		// ---------------------------------------------------------------- lifecycle
		internal static void RegisterGameObject(GameObject go) {
			gameObjects.Add(go);
			go.m_SceneHandle = NewObjectScene();
		}
		internal static void RegisterBehaviour(Behaviour b) { behaviours.Add(b); }
		internal static void RegisterAsset(ScriptableObject so, bool awake) {
			assets.Add(so);
			if (!awake) return;
			foreach (string msg in new[] { "Awake", "OnEnable" }) {
				MethodInfo m = FindMethod(so.GetType(), msg, 0);
				if (m != null) Invoke(so, m, null);
			}
		}

		/// <summary>Awake (once) then OnEnable when enabled on an active object.</summary>
		internal static void Wake(Behaviour b) {
			if (b.m_Destroyed) return;
			if (!b.m_Awoken) {
				b.m_Awoken = true;
				Send(b, Msg.Awake);
			}
			if (b.m_Enabled && !b.m_Live && !b.m_Destroyed && b.m_GameObject.activeInHierarchy) {
				b.m_Live = true;
				Send(b, Msg.OnEnable);
				if (!b.m_Started) pendingStart.Add(b);
			}
		}

		internal static void Sleep(Behaviour b) {
			if (!b.m_Live) return;
			b.m_Live = false;
			Send(b, Msg.OnDisable);
		}

		/// <summary>The object became active in the hierarchy: its behaviours and those below wake.</summary>
		internal static void Activate(GameObject go) {
			if (suspendAwake > 0 || IsDormant(go)) return;
			foreach (Component c in go.m_Components.ToArray()) {
				if (!go.activeInHierarchy || go.m_Destroyed) return;
				if (c is Behaviour b) Wake(b);
			}
			foreach (Transform t in go.m_Transform.m_Children.ToArray()) {
				if (t.m_GameObject.m_ActiveSelf && !t.m_GameObject.m_Destroyed && go.activeInHierarchy) Activate(t.m_GameObject);
			}
		}

		/// <summary>The object became inactive in the hierarchy: OnDisable below it, its coroutines stop.</summary>
		internal static void Deactivate(GameObject go) {
			foreach (Component c in go.m_Components.ToArray()) {
				if (c is Behaviour b) Sleep(b);
				if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
			}
			foreach (Transform t in go.m_Transform.m_Children.ToArray()) {
				if (t.m_GameObject.m_ActiveSelf) Deactivate(t.m_GameObject);
			}
		}

		internal static void QueueDestroy(Object o, float delay) {
			if (delay <= 0f) destroyQueue.Add(o);
			else delayedDestroy.Add(new KeyValuePair<Object, double>(o, Time.m_Time + delay));
		}

		/// <summary>Destroy was called on it or on its object or an object above (Start is then skipped).</summary>
		static bool QueuedForDestroy(Component c) {
			if (destroyQueue.Count == 0) return false;
			if (destroyQueue.Contains(c)) return true;
			for (Transform t = c.transform; t != null; t = t.m_Parent) if (destroyQueue.Contains(t.m_GameObject)) return true;
			return false;
		}

		static void ProcessDestroys() {
			for (int i = delayedDestroy.Count - 1; i >= 0; i--) {
				if (delayedDestroy[i].Value <= Time.m_Time + 1e-6) {
					destroyQueue.Add(delayedDestroy[i].Key);
					delayedDestroy.RemoveAt(i);
				}
			}
			while (destroyQueue.Count > 0) {
				Object[] list = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o) {
			if (o.m_Destroyed || !dying.Add(o)) return;
			try {
				if (o is GameObject go) {
					List<GameObject> all = new List<GameObject>();
					Collect(go, all);
					if (go.activeInHierarchy) Deactivate(go);
					foreach (GameObject g in all) {
						foreach (Component c in g.m_Components.ToArray()) {
							if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
							if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed) Send(b, Msg.OnDestroy);
						}
					}
					if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
					go.m_Transform.m_Parent = null;
					foreach (GameObject g in all) {
						g.m_Destroyed = true;
						foreach (Component c in g.m_Components) {
							c.m_Destroyed = true;
							if (c is Behaviour b) behaviours.Remove(b);
						}
						gameObjects.Remove(g);
					}
				} else if (o is Transform) {
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				} else if (o is Component c) {
					if (c is Behaviour b) {
						Sleep(b);
						if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
						if (b.m_Awoken) Send(b, Msg.OnDestroy);
						behaviours.Remove(b);
					}
					c.m_GameObject.m_Components.Remove(c);
					c.m_Destroyed = true;
				} else {
					if (o is ScriptableObject so) {
						foreach (string msg in new[] { "OnDisable", "OnDestroy" }) {
							MethodInfo m = FindMethod(so.GetType(), msg, 0);
							if (m != null) Invoke(so, m, null);
						}
						assets.Remove(so);
					}
					o.m_Destroyed = true;
				}
			} finally {
				dying.Remove(o);
			}
		}

		static void Collect(GameObject go, List<GameObject> all) {
			all.Add(go);
			foreach (Transform t in go.m_Transform.m_Children) Collect(t.m_GameObject, all);
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive) {
			if (typeof(ScriptableObject).IsAssignableFrom(type)) {
				foreach (ScriptableObject so in assets.ToArray()) if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
				yield break;
			}
			foreach (GameObject go in gameObjects.ToArray()) {
				if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy) || IsDormant(go)) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_Components.ToArray()) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		/// <summary>Every live GameObject, in creation order.</summary>
		public static IEnumerable<GameObject> AllGameObjects {
			get { foreach (GameObject go in gameObjects.ToArray()) if (!go.m_Destroyed && !IsDormant(go)) yield return go; }
		}

		// ---------------------------------------------------------------- coroutines
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Fixed, Child, Operation }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c) {
			bool more;
			try {
				more = c.m_Routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (c.m_Done) return;
			if (!more) { c.m_Done = true; return; }
			object y = c.m_Routine.Current;
			c.m_Frame = Time.frameCount;
			c.m_Child = null;
			c.m_OwnsChild = false;
			c.m_Operation = null;
			c.m_Wait = Wait.NextFrame;
			if (y is WaitForSeconds w) { c.m_Wait = Wait.Seconds; c.m_Until = (float)(Time.m_Time + w.m_Seconds); }
			else if (y is WaitForEndOfFrame) c.m_Wait = Wait.EndOfFrame;
			else if (y is WaitForFixedUpdate) c.m_Wait = Wait.Fixed;
			else if (y is Coroutine child) { c.m_Wait = Wait.Child; c.m_Child = child; }
			else if (y is AsyncOperation op) { c.m_Wait = Wait.Operation; c.m_Operation = op; }
			else if (y is IEnumerator nested) {
				Coroutine inner = new Coroutine { m_Owner = c.m_Owner, m_Routine = nested };
				c.m_Wait = Wait.Child;
				c.m_Child = inner;
				c.m_OwnsChild = true;
				coroutines.Add(inner);
				Advance(inner);
			}
		}

		static void RunCoroutines(Wait phase) {
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy) { Stop(c); continue; }
				bool ready;
				switch (c.m_Wait) {
					case Wait.NextFrame: ready = phase == Wait.NextFrame && Time.frameCount > c.m_Frame; break;
					case Wait.Seconds: ready = phase == Wait.NextFrame && Time.frameCount > c.m_Frame && Time.m_Time + 1e-5 >= c.m_Until; break;
					case Wait.Child: ready = phase == Wait.NextFrame && c.m_Child.m_Done; break;
					case Wait.Operation: ready = phase == Wait.NextFrame && c.m_Operation.isDone; break;
					default: ready = phase == c.m_Wait; break;
				}
				if (ready) Advance(c);
			}
			coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match) {
			foreach (Coroutine c in coroutines) {
				if (ReferenceEquals(c.m_Owner, owner) && !c.m_Done && match(c)) Stop(c);
			}
		}

		static void Stop(Coroutine c) {
			c.m_Done = true;
			if (c.m_OwnsChild && c.m_Child != null) Stop(c.m_Child);
		}

		// ---------------------------------------------------------------- scenes
		internal sealed class SceneData {
			public int handle;
			public string name;
			public int buildIndex = -1;
			public bool loaded;
		}
		internal static readonly Dictionary<int, SceneData> scenes = new Dictionary<int, SceneData>();
		internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
		internal static SceneData activeScene, buildingScene, ddolScene, prefabScene;
		static int lastSceneHandle;

		static SceneData NewScene(string name, bool listed) {
			SceneData sd = new SceneData { handle = ++lastSceneHandle, name = name, buildIndex = BuildIndexOf(name), loaded = true };
			scenes[sd.handle] = sd;
			if (listed) loadedScenes.Add(sd);
			return sd;
		}

		internal static int BuildIndexOf(string name) {
			int i = 0;
			foreach (string key in SceneBuilders.Keys) { if (key == name) return i; i++; }
			return -1;
		}

		internal static string SceneNameAt(int buildIndex) {
			int i = 0;
			foreach (string key in SceneBuilders.Keys) { if (i == buildIndex) return key; i++; }
			return null;
		}

		/// <summary>The scene a new object goes to: the one being built, else the active one (an empty "Untitled" scene if none).</summary>
		static int NewObjectScene() {
			if (buildingScene != null) return buildingScene.handle;
			if (activeScene == null) activeScene = NewScene("Untitled", true);
			return activeScene.handle;
		}

		internal static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
			if (go == null) return;
			if (go.m_Transform.m_Parent != null) {
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			if (ddolScene == null) ddolScene = NewScene("DontDestroyOnLoad", false);
			go.m_SceneHandle = ddolScene.handle;
		}

		/// <summary>
		/// Builds a prefab: a GameObject held outside every scene, as a prefab asset is. Objects made during the build belong
		/// to it (parent them under the root); they never wake, update or show up in Find*, scene loads leave them alone,
		/// and Instantiate makes live copies of them (active if the prefab is).
		/// </summary>
		public static GameObject Prefab(string name, Action<GameObject> build) {
			if (prefabScene == null) prefabScene = NewScene("Prefabs", false);
			SceneData previous = buildingScene;
			buildingScene = prefabScene;
			suspendAwake++;
			try {
				GameObject root = new GameObject(name);
				build?.Invoke(root);
				return root;
			} finally {
				suspendAwake--;
				buildingScene = previous;
			}
		}

		/// <summary>Part of a prefab (outside every scene).</summary>
		internal static bool IsDormant(GameObject go) {
			return prefabScene != null && go.m_Transform.root.m_GameObject.m_SceneHandle == prefabScene.handle;
		}

		internal static List<GameObject> Roots(int handle) {
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in gameObjects) {
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_SceneHandle == handle) roots.Add(go);
			}
			return roots;
		}

		internal static AsyncOperation RequestSceneWork(Action work, int frames) {
			AsyncOperation op = new AsyncOperation { m_ReadyFrame = Time.frameCount + frames, m_Work = work };
			sceneRequests.Add(op);
			return op;
		}

		static void ProcessSceneRequests() {
			foreach (AsyncOperation op in sceneRequests.ToArray()) {
				// Progress here takes only fixed values: 0.5 while the frames go by, 0.9 while
				// activation is held back, and 1 on completion. Unity reports the real loading
				// progress, which also stops at 0.9 while allowSceneActivation is false.
				if (Time.frameCount < op.m_ReadyFrame) { op.m_Progress = 0.5f; continue; }
				if (!op.allowSceneActivation) { op.m_Progress = 0.9f; continue; }
				sceneRequests.Remove(op);
				// The whole load or unload runs at once inside this frame's scene step, while
				// Unity spreads loading over frames on a background thread before activation.
				op.m_Work();
				op.Complete();
			}
		}

		/// <summary>Builds the scene now: Single mode first unloads the other scenes (DontDestroyOnLoad objects stay);
		/// the objects wake (Awake, OnEnable) once all are built, then sceneLoaded is raised; Start comes with the frame.</summary>
		internal static void LoadSceneNow(string name, LoadSceneMode mode) {
			SceneBuilders.TryGetValue(name ?? "", out Action<Scene> builder);
			if (builder == null) Debug.LogError("Scene '" + name + "' couldn't be loaded: no scene builder is registered for it (an empty scene is loaded).");
			// Unity logs an error for a scene name that is not in the build and leaves the loaded
			// scenes as they were. Here the load goes on: in Single mode the other scenes are
			// unloaded, and an empty scene with the requested name is made and may become active.
			if (mode == LoadSceneMode.Single) foreach (SceneData old in loadedScenes.ToArray()) UnloadSceneNow(old);
			SceneData sd = NewScene(name, true);
			if (mode == LoadSceneMode.Single || activeScene == null || !activeScene.loaded) SetActiveScene(sd);
			SceneData previous = buildingScene;
			buildingScene = sd;
			suspendAwake++;
			try {
				builder?.Invoke(new Scene(sd.handle));
			} catch (Exception e) {
				Debug.LogException(e);
			} finally {
				suspendAwake--;
				buildingScene = previous;
			}
			if (suspendAwake == 0) {
				foreach (GameObject root in Roots(sd.handle)) if (root.m_ActiveSelf && !root.m_Destroyed) Activate(root);
			}
			if (mode == LoadSceneMode.Single) Time.m_LevelLoad = Time.m_Time;
			SceneManager.Raise(SceneManager.LoadedHandlers, new Scene(sd.handle), mode);
		}

		internal static void UnloadSceneNow(SceneData sd) {
			if (!sd.loaded) return;
			foreach (GameObject root in Roots(sd.handle)) DestroyNow(root);
			sd.loaded = false;
			loadedScenes.Remove(sd);
			if (activeScene == sd) SetActiveScene(loadedScenes.Count > 0 ? loadedScenes[0] : null);
			SceneManager.Raise(SceneManager.UnloadedHandlers, new Scene(sd.handle));
		}

		internal static void SetActiveScene(SceneData sd) {
			SceneData old = activeScene;
			activeScene = sd;
			if (old != sd && sd != null) SceneManager.Raise(SceneManager.ActiveChangedHandlers, new Scene(old?.handle ?? 0), new Scene(sd.handle));
		}

		internal static void MergeScenes(SceneData source, SceneData destination) {
			foreach (GameObject root in Roots(source.handle)) root.m_SceneHandle = destination.handle;
			source.loaded = false;
			loadedScenes.Remove(source);
			if (activeScene == source) SetActiveScene(destination);
		}
	}
}
