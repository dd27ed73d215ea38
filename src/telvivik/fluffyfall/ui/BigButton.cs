/*
 * Fills a big menu button from BigButtonData: colours, materials, texts, shadows, and optional
 * icon and mission progress elements, each guarded by a null check. The public SetData also
 * rewires the click. With a handler, the button is interactable and the blocking panel is hidden;
 * with null, the button is disabled and the panel is shown. The shake flag starts an endless shake
 * loop, and newMission slides a label out and back.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
	public class BigButton : MonoBehaviour
	{
		#region Serialized Fields
		[SerializeField]
		private GameObject blockingPanel;

		[SerializeField]
		private Button button;

		[Header ( "Commons" )]
		[SerializeField]
		private Image backgroundImage;
		[SerializeField]
		private Image backgroundImageSecondary;

		[Header ( "Mission" )]
		[SerializeField]
		private Image progressImage;
		[SerializeField]
		private Image progressImageBackground;
		[SerializeField]
		private Shadow progressImageShadow;
		[SerializeField]
		private Text progressionText;
		[SerializeField]
		private Text objectiveText;
		[SerializeField]
		private Shadow progressionTextShadow;
		[SerializeField]
		private Shadow objectiveTextShadow;
		[SerializeField]
		private float newMissionPopTime;
		[SerializeField]
		private float newMissionStayTime;
		[SerializeField]
		private Transform newMissionText;
		[SerializeField]
		private float newMissionPopPos;

		[Header ( "Classic" )]
		[SerializeField]
		private Image icon;
		[SerializeField]
		private Text mainText;
		[SerializeField]
		private Text subText;
		[SerializeField]
		private Shadow mainTextShadow;
		[SerializeField]
		private Shadow subTextShadow;
		[SerializeField]
		private Shadow iconShadow;

		#endregion

		#region Public Methods

		public void SetData ( BigButtonData data, Action onClick, float progress = 0f, float objective = 0f, bool newMission = false )
		{
			SetData ( data, progress, objective, newMission );
			// Clears earlier listeners so that calling SetData again does not stack handlers.
			button.onClick.RemoveAllListeners ();

			if ( onClick != null )
			{
				button.interactable = true;
				button.onClick.AddListener ( () =>
				{
					onClick ();
				} );

				if (blockingPanel)
				{
					blockingPanel.SetActive ( false );
				}
			}
			else
			{
				button.interactable = false;

				if ( blockingPanel )
				{
					blockingPanel.SetActive ( true );
				}
			}
		}


		#endregion

		#region Private Methods

		private void SetData ( BigButtonData data, float progress = 0f, float objective = 0f, bool newMission = false )
		{
			// Kills tweens on the background transform, which ends any shake loop left from
			// earlier data, since Shake only reschedules itself on completion.
			backgroundImage.transform.DOKill ();
			backgroundImage.color = data.mainColor;
			backgroundImage.material = data.mat;
			backgroundImageSecondary.color = data.secondaryColor;
			backgroundImageSecondary.material = data.secondaryMat;

			if ( icon )
			{
				icon.sprite = data.icon;
			}

			mainText.text = data.mainText;
			if ( subText )
			{
				subText.text = data.subText;
			}

			mainTextShadow.effectColor = data.shadowColor;
			if ( subTextShadow )
			{
				subTextShadow.effectColor = data.shadowColor;
			}
			if ( iconShadow )
			{
				iconShadow.effectColor = data.shadowColor;
			}

			if ( progressImage )
			{
				// The fill ratio is progress over objective; for example, 3 of 10 gives 0.3.
				progressImage.fillAmount = progress / objective;
			}
			if ( progressionText && objectiveText )
			{
				// "f0" rounds to whole numbers, so a progress of 2.6 shows as "3".
				progressionText.text = progress.ToString ( "f0" );
				objectiveText.text = "/ " + objective.ToString ( "f0" );
			}

			if ( progressImageShadow && progressionTextShadow )
			{
				progressionTextShadow.effectColor = data.shadowColor;
				objectiveTextShadow.effectColor = data.shadowColor;
			}

			if ( progressImageShadow )
			{
				progressImageShadow.effectColor = data.shadowColor;
			}

			if ( progressImageBackground )
			{
				// Scales every channel of the main colour, alpha included, by 0.9, so an opaque
				// colour becomes 90% alpha.
				progressImageBackground.color = data.mainColor * 0.9f;
			}

			if ( data.shake )
			{
				Shake ();
			}

			if ( newMissionText && newMission )
			{
				// Slides the label to minus newMissionPopPos, keeps it there newMissionStayTime, then
				// slides it back.
				float startX = newMissionText.localPosition.x;
				Sequence s = DOTween.Sequence ();
				s.Append (
					newMissionText.DOLocalMoveX ( -newMissionPopPos, newMissionPopTime ).SetEase ( Ease.InOutBack )
				);
				s.AppendInterval ( newMissionStayTime );
				s.Append ( newMissionText.DOLocalMoveX ( startX, newMissionPopTime ).SetEase ( Ease.InOutBack ) );
			}
		}

		#endregion

		#region Animations
		private void Shake ()
		{
			// Shakes for 0.5 s with 20 units of horizontal strength after a 1 s delay, then calls
			// itself again, so it repeats every 1.5 s until the tween is killed.
			backgroundImage.transform.DOShakePosition ( 0.5f, Vector3.right * 20f, 70, 90f ).SetDelay ( 1f ).OnComplete (
					() =>
				{
					Shake ();
				} );
		}
		#endregion

		#region Data
		/// <summary>
		/// Serializable so that button presets can be edited in the inspector.
		/// </summary>
		[Serializable]
		public struct BigButtonData
		{
			public Color mainColor;
			public Color secondaryColor;
			public Color shadowColor;


			public Sprite icon;
			public string mainText;
			public string subText;

			public Material mat;
			public Material secondaryMat;

			public bool shake;
		}
		#endregion

		#region Updaters
		/// <summary>
		/// Replaces only the sub text and leaves the rest as SetData set it; unlike SetData, it
		/// needs subText to be assigned.
		/// </summary>
		public void UpdateSubText (string text)
		{
			subText.text = text;
		}
		#endregion
	}
}
