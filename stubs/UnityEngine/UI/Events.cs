// Stand-in for UnityEngine.Events (UnityAction, UnityEvent) and UnityEditor.Events.UnityEventTools (listeners set in the editor).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	/// <summary>Listeners set in the editor (persistent) and at run time; RemoveAllListeners clears only the run-time ones, as Unity does.</summary>
	[Serializable]
	public class UnityEvent {
		// Persistent listeners are serialized (a copy keeps them, aimed at the copied objects); run-time ones are not.
		[SerializeField] List<UnityAction> m_PersistentCalls;
		[NonSerialized] List<UnityAction> calls;

		List<UnityAction> Calls { get { return calls ?? (calls = new List<UnityAction>()); } }
		internal List<UnityAction> PersistentCalls { get { return m_PersistentCalls ?? (m_PersistentCalls = new List<UnityAction>()); } }

		public void AddListener(UnityAction call) { Calls.Add(call); }
		public void RemoveAllListeners() { Calls.Clear(); }

		public void Invoke() {
			List<UnityAction> all = new List<UnityAction>(PersistentCalls);
			all.AddRange(Calls);
			foreach (UnityAction call in all) {
				call();
			}
		}
	}
}

namespace UnityEditor.Events {
	public static class UnityEventTools {
		/// <summary>What a listener wired in the editor is: the start program's scene setup uses it.</summary>
		public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { unityEvent.PersistentCalls.Add(call); }
	}
}
