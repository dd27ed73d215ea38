/*
 * Shows a live Rainbow Day countdown on a button and opens a popup when the button is clicked. The
 * Rainbow Day state and the time left are read once from RainbowDayManager in Awake. A coroutine
 * then counts that span down locally, rewriting the translated text once a second. A click shows
 * the active popup or the coming-soon popup, depending on the state read at start.
 */
using UnityEngine;
using System.Collections;
using telvivik.fluffyfall.rainbowday;
using telvivik.fluffyfall.data;
using UnityEngine.UI;
using telvivik.fluffyfall.ui;
using System;

namespace telvivik.fluffyfall.gatcha
{

    public class GatchaRainbowButton : MonoBehaviour
    {
        [SerializeField] private Text text;
        [SerializeField] private Button button;

        public void Awake()
        {
            bool IsRainbowDay = RainbowDayManager.Instance.IsRainbowDay;

            if (IsRainbowDay)
            {
                button.onClick.AddListener(() => { ShowPopup(IsRainbowDay); });
                // The callback passed here is never invoked by the coroutine.
                this.StartCoroutine(UpdateRainbowDayCoroutine(IsRainbowDay, RainbowDayManager.Instance.TimeToRainbowEnd, () => { }));
            }
            else
            {
                button.onClick.AddListener(() => { ShowPopup(IsRainbowDay); });
                this.StartCoroutine(UpdateRainbowDayCoroutine(IsRainbowDay, RainbowDayManager.Instance.TimeToRainbowDay, () => { }));
            }
        }

        private void ShowPopup(bool isRainbowDay)
        {
            if (isRainbowDay)
            {
                UIManager.Instance.RainbowDayPopup.DisplayRainbowPopup(true);
            }
            else
            {
                UIManager.Instance.RainbowDayPopup.DisplayRainbowPopupSoon();
            }
        }

        /// <summary>
        /// timeToEnd receives the Rainbow Day flag and selects the translation key. While days
        /// remain, the text shows Days + 1. For example, 2 days 3 hours shows "3". Under a day it
        /// shows hh:mm:ss, such as 05:07:09.
        /// </summary>
        private IEnumerator UpdateRainbowDayCoroutine(bool timeToEnd, TimeSpan timeLeft, Action callback)
        {
            var key = "";
            if (timeToEnd)
            {
                key = "TIME TO RAINBOW END";
            }
            else
            {
                if (timeLeft.Days > 0)
                {
                    key = "DAYS TO NEXT RAINBOW";
                }
                else
                {
                    key = "TIME TO NEXT RAINBOW";
                }

                // More than 100 days until the next Rainbow Day hides the text and ends the
                // coroutine without starting the countdown.
                if (timeLeft.Days > 100)
                {
                    text.enabled = false;
                    yield break;
                }
            }

            while (true)
            {
                if (timeLeft.Days > 0)
                {
                    text.text = DataManager.Instance.Translation.GetTranslation(key, (timeLeft.Days + 1).ToString());
                }
                else
                {
                    // A count that started at days goes on under a day with the time key.
                    if (!timeToEnd) key = "TIME TO NEXT RAINBOW";
                    text.text = DataManager.Instance.Translation.GetTranslation(key, timeLeft.Hours.ToString("d2") + ":" + timeLeft.Minutes.ToString("d2") + ":" + timeLeft.Seconds.ToString("d2"));
                }

                yield return new WaitForSeconds(1);

                // The span is never re-read from the manager. It loses exactly one second per
                // loop, so any delay in WaitForSeconds is not corrected.
                timeLeft = timeLeft.Subtract(new TimeSpan(0, 0, 1));
            }
        }
    }

}
