/*
 * Extension methods that run a callback later by starting a coroutine on the given MonoBehaviour,
 * either after a time delay or after a number of frames; a null callback is skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace quarefen.core {
	public static class MonobehaviourTools {

		public static void DelayInvoke(this MonoBehaviour mbh, Action callback, float delay) {
			mbh.StartCoroutine(DelayInvokeCoroutine(callback, delay));
        }

		private static IEnumerator DelayInvokeCoroutine(Action callback, float delay) {
			// WaitForSeconds counts scaled game time, so Time.timeScale stretches or shrinks the
			// delay.
			yield return new WaitForSeconds(delay);
			if (callback != null) {
				callback();
			}
        }

		public static void DelayInvokeFrames(this MonoBehaviour mbh, Action callback, int frames) {
			mbh.StartCoroutine(DelayInvokeFramesCoroutine(callback, frames));
		}

		private static IEnumerator DelayInvokeFramesCoroutine(Action callback, int frames) {
			// Waits for the end of one frame per count. With frames at 0 or below the loop is
			// skipped, and the callback runs at once inside the StartCoroutine call.
			for (int i = 0; i < frames; i++) {
				yield return new WaitForEndOfFrame();
			}
			if (callback != null) {
				callback();
			}
		}

	}
}
