/*
 * Presents the lucky spin. Show activates the screen, resets the wheel, plays the in animation and
 * rebinds the spin button to this call's callbacks. Pressing spin disables the button and starts
 * LuckySpinManager's Spin coroutine, passing onPrizeSet straight through. When the spin reports
 * its result, the screen waits timeBeforeReward seconds and invokes the close callback with that
 * result. It then waits hideDelay seconds more before playing the out animation and deactivating.
 */
using System;
using System.Collections;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.luckyspin;
using telvivik.fluffyfall.services.save;
using DG.Tweening;
using quarefen.core;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    public class LuckySpinScreenController : MonoBehaviour
    {
        private static int LUCKY_SPIN_IN = Animator.StringToHash("LuckSpinIn");

        [SerializeField] private GameObject activationGO;
        [SerializeField] private LuckySpinManager luckySpin;

        [SerializeField] private Button spinButton;

        [SerializeField] private Animator menuAnimator;

        [SerializeField, Range(0, 10)] private float timeBeforeReward;
        [SerializeField, Range(0, 10)] private float hideDelay;

        private void Awake()
        {
            spinButton.interactable = false;
            
            activationGO.SetActive(false);
        }

        public void Show(Action<SpinReward> callback, Action<SpinReward> onPrizeSet, bool tweakedFTUE = false)
        {
            activationGO.SetActive(true);

            spinButton.interactable = true;
            luckySpin.Reset();
            
            menuAnimator.SetBool(LUCKY_SPIN_IN, true);

            // Listeners are cleared first so a press cannot also run callbacks captured by an
            // earlier Show.
            spinButton.onClick.RemoveAllListeners();
            spinButton.onClick.AddListener(() =>
            {
                Spin(callback, onPrizeSet, tweakedFTUE);
            });
        }

        private void Spin(Action<SpinReward> callback, Action<SpinReward> onPrizeSet, bool tweakedFTUE)
        {
            // The button stays disabled until the next Show, so each Show allows one spin.
            spinButton.interactable = false;

            StartCoroutine(luckySpin.Spin(spinReward =>
            {
                StartCoroutine(WaitAndShowReward(() =>
                {
                    callback(spinReward);
                }));
            }, onPrizeSet, tweakedFTUE));
        }

        private IEnumerator WaitAndShowReward(Action callback)
        {
            yield return new WaitForSeconds(timeBeforeReward);

            // The callback fires while the screen is still showing; hiding follows hideDelay
            // seconds later.
            callback();

            yield return new WaitForSeconds(hideDelay);

            menuAnimator.SetBool(LUCKY_SPIN_IN, false);

            activationGO.SetActive(false);
        }
    }
}
