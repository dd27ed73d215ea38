/*
 * Restyles the gacha button each time Show is called, choosing one of three looks. On a rainbow
 * day it uses the rainbow material and colours and runs a per-second countdown in timeText.
 * Otherwise, if the save can pay GatchaManager.GATCHA_COST, it uses the normal colours and starts
 * a repeating shake; if not, two flags choose between the normal colours, the no-budget colours
 * and hiding the whole object. Nothing refreshes the look on its own, so callers must call Show
 * again after the gold or the rainbow day changes.
 */
using DG.Tweening;
using telvivik.fluffyfall.gatcha;
using telvivik.fluffyfall.rainbowday;
using telvivik.fluffyfall.services.save;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using quarefen.core;

namespace telvivik.fluffyfall.ui
{
    public class GatchaButton : MonoBehaviour
    {

        [SerializeField]
        private Image gatchaButtonImage;
        [SerializeField]
        private Image gatchaButtonImageSecondary;

        [SerializeField]
        private Shadow gatchaButtonIcone;

        [SerializeField]
        private Color gatchaButtonColor;
        [SerializeField]
        private Color gatchaButtonColorSecondary;

        [SerializeField]
        private Color gatchaButtonColorNoBudget;
        [SerializeField]
        private Color gatchaButtonColorNoBudgetSecondary;

        [SerializeField]
        private Color gatchaButtonColorRainbow;
        [SerializeField]
        private Color gatchaButtonColorRainbowSecondary;

        [SerializeField]
        private Color gatchaButtonIconeColorRainbow;

        [SerializeField]
        private Material GatchaButtonMaterialRainbow;

        [SerializeField]
        private bool hideWhenCantAfford;

        [SerializeField]
        private bool greyOutWhenCantAfford;

        [SerializeField]
        private Text timeText;

        [SerializeField]
        private GameObject star;

        [SerializeField]
        private GameObject newgatcha;

        private Button button;
        private Coroutine rainbowDayCoroutine;

        /// <summary>
        /// Looks up the first Button on this object or its children on first use and caches it.
        /// </summary>
        public Button Button
        {
            get
            {
                if (button == null)
                {
                    button = GetComponentInChildren<Button>();
                }
                return button;
            }
        }

        public void Show()
        {
            SaveService saveService = Services.GetService<SaveService>();

            // Shown again in case an earlier call hid it for want of gold; the branches below
            // hide it again if that still holds.
            gameObject.SetActive(true);
            // Kills earlier tweens on the secondary image, so repeated Show calls do not stack
            // shakes and only the affordable state shakes.
            DOTween.Kill(gatchaButtonImageSecondary.transform, false);

            // Read once so every branch below sees the same answer.
            var isRainbowDay = RainbowDayManager.Instance.IsRainbowDay;

            if (timeText)
            {
                // timeText and star are optional and shown only on a rainbow day.
                timeText.gameObject.SetActive(isRainbowDay);
            }

            if (star)
            {
                star.gameObject.SetActive(isRainbowDay);
            }

            if (isRainbowDay)
            {
                // The new-gatcha marker never shows on a rainbow day.
                newgatcha.gameObject.SetActive(false);
                // Counts down from the remaining time, in place of an earlier count-down; the
                // callback is passed but the coroutine never invokes it.
                if (rainbowDayCoroutine != null) StopCoroutine(rainbowDayCoroutine);
                rainbowDayCoroutine = StartCoroutine(UpdateRainbowDayCoroutine(RainbowDayManager.Instance.TimeToRainbowEnd, () =>
                {
                }));

                gatchaButtonImage.material = GatchaButtonMaterialRainbow;
                gatchaButtonImageSecondary.material = GatchaButtonMaterialRainbow;

                gatchaButtonImage.color = gatchaButtonColorRainbow;
                gatchaButtonImageSecondary.color = gatchaButtonColorRainbowSecondary;

                if (gatchaButtonIcone != null)
                {
                    gatchaButtonIcone.effectColor = gatchaButtonIconeColorRainbow;
                }
            }
            else
            {
                // A null material makes the images fall back to the default UI material, which
                // undoes the rainbow material from an earlier rainbow-day Show.
                gatchaButtonImage.material = null;
                gatchaButtonImageSecondary.material = null;

                //gatcha, n'affiche le gain que si l'utilisateur peut se le permettre
                newgatcha.gameObject.SetActive(saveService.Save.CanSpend(GatchaManager.GATCHA_COST));

                // When affordable, the button gets the normal colours plus the shake loop, and the
                // icon shadow takes the secondary colour.
                if (saveService.Save.CanSpend(GatchaManager.GATCHA_COST))
                {
                    Shake();
                    gatchaButtonImage.color = gatchaButtonColor;
                    gatchaButtonImageSecondary.color = gatchaButtonColorSecondary;
                    if (gatchaButtonIcone != null)
                    {
                        gatchaButtonIcone.effectColor = gatchaButtonColorSecondary;
                    }
                }
                else
                {
                    // hideWhenCantAfford wins over greyOutWhenCantAfford: when both are set, the
                    // object is hidden and the grey colours never apply.
                    if (!hideWhenCantAfford)
                    {
                        if (!greyOutWhenCantAfford)
                        {
                            gatchaButtonImage.color = gatchaButtonColor;
                            gatchaButtonImageSecondary.color = gatchaButtonColorSecondary;
                            if (gatchaButtonIcone != null)
                            {
                                gatchaButtonIcone.effectColor = gatchaButtonColorSecondary;
                            }
                        }
                        else
                        {
                            gatchaButtonImage.color = gatchaButtonColorNoBudget;
                            gatchaButtonImageSecondary.color = gatchaButtonColorNoBudgetSecondary;
                            if (gatchaButtonIcone != null)
                            {
                                gatchaButtonIcone.effectColor = gatchaButtonColorNoBudgetSecondary;
                            }
                        }
                    }
                    else
                    {
                        // The object stays inactive until the next Show, which reactivates it
                        // first.
                        gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the remaining time as hh:mm:ss, so 1 h 5 min 9 s appears as 01:05:09, then counts
        /// down by one second per scaled second. TimeSpan.Hours drops whole days, so 26 hours shows
        /// as 02. The loop ends once the count reaches zero.
        /// </summary>
        IEnumerator UpdateRainbowDayCoroutine(TimeSpan timeLeft, Action callback)
        {
            while (timeLeft > TimeSpan.Zero)
            {
                timeText.text = timeLeft.Hours.ToString("d2") + ":" + timeLeft.Minutes.ToString("d2") + ":" + timeLeft.Seconds.ToString("d2");
                yield return new WaitForSeconds(1);
                timeLeft = timeLeft.Subtract(new System.TimeSpan(0, 0, 1));
            }
        }

        /// <summary>
        /// Shakes the secondary image 30 units along x for 0.5 seconds after a 1 second delay, then
        /// restarts itself on completion. It repeats every 1.5 seconds until DOTween.Kill in Show
        /// stops it.
        /// </summary>
        void Shake()
        {
            gatchaButtonImageSecondary.transform.DOShakePosition(0.5f, Vector3.right * 30, 100, 90, false, true)
                .SetDelay(1).OnComplete(() => Shake());
        }
    }

}
