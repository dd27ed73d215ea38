/*
 * Shows a reward popup for either a lucky-spin reward or a calendar reward. Show stops earlier
 * coroutines, stores the callback, parks the button panel off-screen, and starts a show coroutine.
 * That coroutine activates the gold or fluffy view, sets GainIn, and after serialized delays
 * slides the buttons in and launches the gold effect. The OK and double buttons both run
 * ExitCoroutine, which reports the choice to the callback at once and deactivates the views half a
 * second later.
 */
using System;
using System.Collections;
using DG.Tweening;
using telvivik.fluffyfall.calendar;
using telvivik.fluffyfall.luckyspin;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.reward
{
	public class WinRewardScreenController : MonoBehaviour
	{
		[SerializeField]
		private GameObject activationGO;

		[SerializeField]
		private GameObject goldRewardGO;
		[SerializeField]
		private GameObject fluffyRewardGO;

		[SerializeField]
		private Animator goldRewardAnimator;
		[SerializeField]
		private Animator fluffyRewardAnimator;

		[SerializeField]
		private GoldEffect goldEffect;
		[SerializeField]
		[Range(0f, 10f)]
		private float goldEffectDelay;

		[SerializeField]
		[Range(0f, 10f)]
		private float showButtonsDelay;

		[SerializeField]
		private Button okButton;
		[SerializeField]
		private Button doubleButton;

		[SerializeField]
		private GameObject buttonPanel;
		private Vector3 buttonPanelInPos;

		private Action<bool> callback;

		private static int GAIN_IN = Animator.StringToHash ("GainIn");

		public void Awake ()
		{
			// Records the panel's world position as the slide-in target before moving it 2000
			// units below its parent's origin.
			buttonPanelInPos = buttonPanel.transform.position;
			buttonPanel.transform.localPosition = new Vector3 (0f, - 2000f, 0f);

			okButton.onClick.AddListener (() => {
				Quit ();
			});
			doubleButton.onClick.AddListener (() => {
				Double ();
			});

			goldRewardGO.SetActive (false);
			fluffyRewardGO.SetActive (false);
			activationGO.SetActive (false);
		}

		public void Show (SpinReward reward, bool canDouble, Action<bool> callback)
		{
			Kilogger.Debug ("Show reward screen " + reward);
			// Cancels pending delayed actions and any exit from a previous show, so they cannot
			// act on this one.
			StopAllCoroutines ();

			this.callback = callback;
			StartCoroutine (ShowCoroutine (reward, canDouble));
			// The coroutine's first frame has already run, but its button slide starts only after
			// a later frame, so this reset happens first.
			buttonPanel.transform.localPosition = new Vector3 (0f, - 2000f, 0f);
		}

		public void Show (RewardCalendarData.RewardValue reward, Action<bool> callback)
		{
			Kilogger.Debug ("Show reward screen " + reward);
			StopAllCoroutines ();

			this.callback = callback;
			StartCoroutine (ShowCoroutine (reward));
			buttonPanel.transform.localPosition = new Vector3 (0f, - 2000f, 0f);
		}


		private IEnumerator ShowCoroutine (RewardCalendarData.RewardValue reward)
		{
			activationGO.SetActive (true);

			doubleButton.gameObject.SetActive (false);
			okButton.gameObject.SetActive (false);

			// For Error, Fluffy and Shiny, only activationGO is shown, and both buttons stay
			// hidden.
			switch (reward)
			{
				case RewardCalendarData.RewardValue.Error:
				case RewardCalendarData.RewardValue.Fluffy:
				case RewardCalendarData.RewardValue.Shiny:

					break;

				default:
					goldRewardGO.SetActive (true);
					// The reward enum value, cast to int, is used as the gold amount.
					goldEffect.SetAmount ((int) reward);

					yield return new WaitForEndOfFrame ();

					StartCoroutine (DelayAction (() => {
						okButton.gameObject.SetActive (true);
						doubleButton.gameObject.SetActive (false);
						buttonPanel.transform.DOMove (buttonPanelInPos, 0.2f).SetEase (Ease.OutBack);
					}, showButtonsDelay));

					StartCoroutine (DelayAction (() => {
						goldEffect.gameObject.SetActive (true);
						goldEffect.Launch ((int) reward);
					}, goldEffectDelay));

					goldRewardAnimator.SetBool (GAIN_IN, true);
					yield break;
			}
		}

		private IEnumerator ShowCoroutine (SpinReward reward, bool canDouble)
		{
			activationGO.SetActive (true);

			doubleButton.gameObject.SetActive (false);
			okButton.gameObject.SetActive (false);

			// A gatcha spin shows the fluffy view with OK only. Any other spin reward is cast to
			// int as a gold amount, and the double button appears only when canDouble is true.
			if (reward == SpinReward.gatcha)
			{
				fluffyRewardGO.SetActive (true);

				StartCoroutine (DelayAction (() => {
					okButton.gameObject.SetActive (true);
					doubleButton.gameObject.SetActive (false);
					buttonPanel.transform.DOMove (buttonPanelInPos, 0.2f).SetEase (Ease.OutBack);
				}, showButtonsDelay));


				yield return new WaitForEndOfFrame ();

				fluffyRewardAnimator.SetBool (GAIN_IN, true);

				yield break;
			}
			else
			{
				goldRewardGO.SetActive (true);
				goldEffect.SetAmount ((int) reward);
				yield return new WaitForEndOfFrame ();
				StartCoroutine (DelayAction (() => {
					okButton.gameObject.SetActive (true);
					doubleButton.gameObject.SetActive (canDouble);
					buttonPanel.transform.DOMove (buttonPanelInPos, 0.2f).SetEase (Ease.OutBack);
				}, showButtonsDelay));

				StartCoroutine (DelayAction (() => {
					goldEffect.gameObject.SetActive (true);
					goldEffect.Launch ((int) reward);
				}, goldEffectDelay));

				goldRewardAnimator.SetBool (GAIN_IN, true);
			}
		}

		/// <summary>
		/// Runs the action after delay seconds, in game time.
		/// </summary>
		private IEnumerator DelayAction (Action a, float delay)
		{
			yield return new WaitForSeconds (delay);
			a ();
		}

		private void Double ()
		{
			StartCoroutine (ExitCoroutine (true));
		}

		private void Quit ()
		{

			StartCoroutine (ExitCoroutine (false));
		}

		private IEnumerator ExitCoroutine (bool doubleReward)
		{
			// The callback must be non-null; it receives true for the double button and false for
			// OK, before any hiding starts.
			callback (doubleReward);

			goldEffect.gameObject.SetActive (false);
			okButton.gameObject.SetActive (false);
			doubleButton.gameObject.SetActive (false);

			fluffyRewardAnimator.SetBool (GAIN_IN, false);
			goldRewardAnimator.SetBool (GAIN_IN, false);

			// Gives the GainIn-off animations half a second before the objects are deactivated.
			yield return new WaitForSeconds (0.5f);
			goldRewardGO.SetActive (false);
			fluffyRewardGO.SetActive (false);
			activationGO.SetActive (false);
		}
	}
}
