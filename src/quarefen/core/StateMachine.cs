using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace quarefen.core {
	/// <summary>
	/// A state machine over an enum. Subclasses write their handlers as methods named after the states:
	/// Startup_EnterState (void or IEnumerator), Startup_ExitState and Startup_Update. A state without a
	/// handler does nothing there.
	/// </summary>
	/// <typeparam name="T">Enum type.</typeparam>
	public class StateMachine<T> : MonoBehaviour where T : struct, IConvertible {
		private const string ENTER_SUFFIX = "_EnterState";
		private const string EXIT_SUFFIX = "_ExitState";
		private const string UPDATE_SUFFIX = "_Update";

		private bool hasState;
		private T currentState;
		private Coroutine enterCoroutine;

		/// <summary>
		/// Calls the old state's exit handler, sets the state, then calls the new state's enter handler.
		/// The first call always enters, whatever the state.
		/// </summary>
		protected void SetState(T state) {
			if (hasState) {
				if (enterCoroutine != null) {
					StopCoroutine(enterCoroutine);
					enterCoroutine = null;
				}
				Call(currentState + EXIT_SUFFIX);
			}
			currentState = state;
			hasState = true;
			Kilogger.Info(GetType().Name.ToUpper() + " :: ENTER STATE " + state);
			IEnumerator routine = Call(state + ENTER_SUFFIX) as IEnumerator;
			if (routine != null) {
				enterCoroutine = StartCoroutine(routine);
			}
		}

		private void Update() {
			if (hasState) {
				Call(currentState + UPDATE_SUFFIX);
			}
		}

		private object Call(string methodName) {
			for (Type type = GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType) {
				MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (method != null) {
					return method.Invoke(this, null);
				}
			}
			return null;
		}
	}
}
