// Stand-in for UnityEngine (engine modules): Animator and its family; no clips play, parameters are kept, and the start's scene setup supplies what a controller asset would do (AddEvent, AddState).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

	// Holds what the start's scene setup says the controller asset does (see Animator.AddEvent / AddState); shared by
	// reference, so Instantiate copies of an Animator keep it.
	public class RuntimeAnimatorController : Object {
		// What setting a parameter leads to: a method called by name (an animation event) or a state entered.
		internal class Reaction {
			public int parameter;
			public bool onValue;
			public float delay;
			public string method;
			public bool isState;
			public string state;
			public StateMachineBehaviour behaviour;
			public float length;
		}

		internal readonly List<Reaction> reactions = new List<Reaction>();
	}

	public class AnimationClip : Object {
		public float length { get; set; }
	}

	public struct AnimatorStateInfo {
		internal string name;
		internal float elapsed;
		internal float stateLength;

		public bool IsName(string stateName) { return name != null && (name == stateName || "Base Layer." + name == stateName); }
		public int shortNameHash { get { return Animator.StringToHash(name ?? ""); } }
		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + name); } }
		public float length { get { return stateLength; } }
		public float normalizedTime { get { return stateLength > 0f ? elapsed / stateLength : 0f; } }
	}

	public abstract class StateMachineBehaviour : ScriptableObject {
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animator : Behaviour {
		public float speed = 1f;
		public AnimatorUpdateMode updateMode;
		public RuntimeAnimatorController runtimeAnimatorController;
		public bool keepAnimatorControllerStateOnDisable;

		class Pending {
			public RuntimeAnimatorController.Reaction reaction;
			public float left;
		}

		readonly List<Pending> pending = new List<Pending>();
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> ints = new Dictionary<int, int>();
		readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		[NonSerialized] RuntimeAnimatorController.Reaction current;
		[NonSerialized] float currentElapsed;
		[NonSerialized] bool started;
		static readonly List<RuntimeAnimatorController.Reaction> none = new List<RuntimeAnimatorController.Reaction>();

		List<RuntimeAnimatorController.Reaction> reactions {
			get { return runtimeAnimatorController ? runtimeAnimatorController.reactions : none; }
		}

		RuntimeAnimatorController Controller() {
			if (!runtimeAnimatorController) runtimeAnimatorController = new RuntimeAnimatorController { name = name };
			return runtimeAnimatorController;
		}

		public static int StringToHash(string name) {
			unchecked {
				uint hash = 2166136261u;
				foreach (char c in name ?? "") hash = (hash ^ c) * 16777619u;
				return (int)hash;
			}
		}

		// --- Set up by the start program (what the controller asset holds) ---

		// Once `parameter` is set (a trigger, or a bool turned to `onValue`), calls `methodName` on this object
		// through SendMessage after `delay` seconds of the Animator's time; a null or empty parameter means each
		// time the Animator starts running (its default clip).
		public void AddEvent(string parameter, float delay, string methodName, bool onValue = true) {
			Controller().reactions.Add(new RuntimeAnimatorController.Reaction { parameter = Id(parameter), onValue = onValue, delay = delay, method = methodName });
		}

		// A state named `stateName`, entered `delay` seconds after `parameter` is set (a trigger, or a bool turned
		// true); a null or empty parameter makes it the default state, entered each time the Animator starts running.
		// It is left when another state is entered, when its bool is turned false, or after `length` seconds if
		// positive. Entering calls behaviour.OnStateEnter, each frame in it OnStateUpdate, leaving OnStateExit.
		public void AddState(string parameter, float delay, StateMachineBehaviour behaviour, string stateName, float length = 0f) {
			Controller().reactions.Add(new RuntimeAnimatorController.Reaction {
				parameter = Id(parameter), onValue = true, delay = delay,
				isState = true, state = stateName, behaviour = behaviour, length = length
			});
		}

		static int Id(string parameter) { return string.IsNullOrEmpty(parameter) ? 0 : StringToHash(parameter); }

		// --- Parameters ---

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) {
			if (!Running) return;
			bools[id] = true;
			// A trigger that leads somewhere is used up at once; one that leads nowhere stays set.
			if (Schedule(id, true)) bools[id] = false;
		}
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { bools[id] = false; }

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) {
			if (!Running) return;
			bool old = GetBool(id);
			bools[id] = value;
			if (old == value) return;
			// What the other value had started and not yet done is called off.
			pending.RemoveAll(p => p.reaction.parameter == id && p.reaction.onValue != value);
			Schedule(id, value);
			if (!value && current != null && current.parameter == id) LeaveState();
		}
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { return bools.TryGetValue(id, out bool value) && value; }

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { if (Running) floats[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { return floats.TryGetValue(id, out float value) ? value : 0f; }

		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { if (Running) ints[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { return ints.TryGetValue(id, out int value) ? value : 0; }

		// --- States ---

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) {
			RuntimeAnimatorController.Reaction state = reactions.Find(r => r.isState && r.state == stateName);
			if (state != null && Running) EnterState(state);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(); }

		// Set calls on an inactive or disabled Animator are ignored, as Unity does.
		bool Running { get { return enabled && gameObject.activeInHierarchy; } }

		bool Schedule(int id, bool value) {
			bool any = false;
			foreach (RuntimeAnimatorController.Reaction r in reactions) {
				if (r.parameter != id || r.parameter == 0 || r.onValue != value) continue;
				pending.Add(new Pending { reaction = r, left = r.delay });
				any = true;
			}
			return any;
		}

		AnimatorStateInfo Info() {
			return new AnimatorStateInfo {
				name = current != null ? current.state : null, elapsed = currentElapsed, stateLength = current != null ? current.length : 0f
			};
		}

		void EnterState(RuntimeAnimatorController.Reaction state) {
			LeaveState();
			current = state;
			currentElapsed = 0f;
			if (state.behaviour) state.behaviour.OnStateEnter(this, Info(), 0);
		}

		void LeaveState() {
			RuntimeAnimatorController.Reaction old = current;
			if (old == null) return;
			AnimatorStateInfo info = Info();
			current = null;
			if (old.behaviour) old.behaviour.OnStateExit(this, info, 0);
		}

		void Update() {
			if (!started) {
				started = true;
				foreach (RuntimeAnimatorController.Reaction r in reactions) {
					if (r.parameter == 0) pending.Add(new Pending { reaction = r, left = r.delay });
				}
			}
			float step = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
			foreach (Pending p in pending.ToArray()) {
				p.left -= step;
				if (p.left > 0f || !pending.Remove(p)) continue;
				if (!Running) return;
				if (p.reaction.isState) EnterState(p.reaction);
				else gameObject.SendMessage(p.reaction.method, null, SendMessageOptions.DontRequireReceiver);
			}
			if (current == null || !Running) return;
			currentElapsed += step;
			if (current.length > 0f && currentElapsed >= current.length) LeaveState();
			else if (current.behaviour) current.behaviour.OnStateUpdate(this, Info(), 0);
		}

		// Unless told to keep it, an Animator that stops running goes back to its defaults.
		void OnDisable() {
			if (keepAnimatorControllerStateOnDisable) return;
			pending.Clear();
			floats.Clear();
			ints.Clear();
			bools.Clear();
			current = null;
			started = false;
		}
	}
}
