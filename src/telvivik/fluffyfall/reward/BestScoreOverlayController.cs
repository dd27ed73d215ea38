/*
 * Shows a best-score overlay. Show writes the score and turns on the animator's GainIn flag. After
 * showButtonsDelay seconds it reveals the OK button and tweens the button panel back to the
 * position recorded in Awake. Pressing OK runs the caller's callback at once, then plays the out
 * animation and deactivates the overlay half a second later. The callback field is shared between
 * Show and the exit coroutine, so each Show replaces the callback from the one before.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.reward
{
    public class BestScoreOverlayController : MonoBehaviour
    {
        private static int GAIN_IN = Animator.StringToHash("GainIn");

        [SerializeField] private GameObject activationGO;
        [SerializeField] private Animator screenAnimator;
        [SerializeField, Range(0, 10)] private float showButtonsDelay;

        [SerializeField] private Button okButton;
        [SerializeField] private Button shareButton;

        [SerializeField] private Text scoreText;

        private System.Action callback;

        [SerializeField] private GameObject buttonPanel;
        private Vector3 buttonPanelInPos;

        public void Awake()
        {
            // The panel's scene position is recorded before the panel is pushed 1500 units below
            // its parent's origin, so the reveal tween has a target to return to.
            buttonPanelInPos = buttonPanel.transform.position;
            buttonPanel.transform.localPosition = new Vector3(0f, -1500f, 0f);

            okButton.onClick.AddListener(() =>
            {
                Quit();
            });

            activationGO.SetActive(false);
        }

        public void Show(int score, System.Action callback)
        {
            buttonPanel.transform.localPosition = new Vector3(0f, -1500f, 0f);
            
            this.callback = callback;
            // Stops a pending reveal or exit from an earlier Show, so a late deactivation cannot
            // hide this overlay.
            StopAllCoroutines();

            activationGO.SetActive(true);

            scoreText.text = score.ToString();
            
            okButton.gameObject.SetActive(false);
            StartCoroutine(DelayAction(() =>
            {
                okButton.gameObject.SetActive(true);
                buttonPanel.transform.DOMove(buttonPanelInPos, 0.2f).SetEase(Ease.OutBack);
            }, showButtonsDelay));

            screenAnimator.SetBool(GAIN_IN, true);
        }

        private System.Collections.IEnumerator DelayAction(System.Action a, float delay)
        {
            yield return new WaitForSeconds(delay);

            a();
        }        

        private void Quit()
        {
            StartCoroutine(ExitCoroutine(false));
        }

        private System.Collections.IEnumerator ExitCoroutine(bool doubleReward)
        {
            // The callback runs before the out animation starts, so the caller does not wait out
            // the half second.
            callback();

            okButton.gameObject.SetActive(false);
            screenAnimator.SetBool(GAIN_IN, false);

            yield return new WaitForSeconds(0.5f);

            activationGO.SetActive(false);
        }
    }
}
