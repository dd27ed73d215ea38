// Stand-in for UnityEngine (engine core): Coroutine and the yield instructions, AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		internal Engine.Wait m_Wait;
		internal int m_Frame;
		internal float m_Until;
		internal Coroutine m_Child;
		/// <summary>The child runs a nested IEnumerator of this coroutine and stops with it.</summary>
		internal bool m_OwnsChild;
		internal AsyncOperation m_Operation;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	/// <summary>Waits in unscaled (simulated) time.</summary>
	public class WaitForSecondsRealtime : CustomYieldInstruction {
		float until = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting {
			get {
				if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < until) return true;
				until = -1f;
				return false;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction {
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction {
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	/// <summary>A scene load or unload done on a later frame.</summary>
	public class AsyncOperation : YieldInstruction {
		internal bool m_Done;
		internal float m_Progress;
		internal int m_ReadyFrame;
		internal Action m_Work;
		Action<AsyncOperation> completedHandlers;

		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Progress; } }
		public bool allowSceneActivation { get; set; } = true;
		/// <summary>
		/// ProcessSceneRequests never reads priority and runs requests in the order they were made,
		/// while in Unity a higher priority changes the order in which queued async operations run.
		/// </summary>
		public int priority { get; set; }
		public event Action<AsyncOperation> completed {
			add { if (m_Done) value(this); else completedHandlers += value; }
			remove { completedHandlers -= value; }
		}
		internal void Complete() {
			m_Done = true;
			m_Progress = 1f;
			completedHandlers?.Invoke(this);
		}
	}
}
