/*
 * Plays the ShowHighScore trigger on this object's Animator when TriggerBanner is called.
 */
using UnityEngine;

namespace telvivik.fluffyfall.ui
{
	public class BestScorePanelManager : MonoBehaviour
	{
		#region SerializedFields
		[SerializeField]
		private Animator bestScoreAnimator;
		#endregion

		#region PrivateFields
		private static int SHOW_BEST = Animator.StringToHash ("ShowHighScore");
		#endregion

		#region UnityMethods

		private void Awake ()
		{
			gameObject.SetActive ( true ); 
		}

		private void Start ()
		{
			// Start replaces the serialized animator with this object's own, so a TriggerBanner
			// call before Start uses the serialized one.
			bestScoreAnimator = GetComponent < Animator > ();
		}

		#endregion

		#region Methods

		public void TriggerBanner ()
		{
			bestScoreAnimator.SetTrigger ( SHOW_BEST );
		}

		#endregion
	}
}
