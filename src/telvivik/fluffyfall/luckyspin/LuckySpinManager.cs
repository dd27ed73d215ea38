/*
 * Drives a wheel of eight 45 degree reward slots. Reset readies the arrows, slots and glow and
 * starts an idle pulse over the slots. Spin stops that pulse, picks a random angle and reports the
 * matching reward through onPrizeSet. It then turns the arrows along speedCurve while ticking and
 * highlighting the slot under them, blinks the glow, and passes the same reward to callback. Reset
 * must run before Spin, because it caches the tick AudioSource that Spin plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

namespace telvivik.fluffyfall.luckyspin
{
    public class LuckySpinManager : MonoBehaviour
    {
        /// <summary>
        /// Fixed angle used when Spin is called with tweaked set; (360 - 63) / 45 lands on slot 6.
        /// </summary>
        private const int TWEAKED_FTUE_REWARD = 63;

        /// <summary>
        /// rewards is indexed by slot, so an arrow read back between n * 45 and n * 45 + 45 degrees
        /// pays rewards[n]. rewardsUI holds the slot visuals in the same order.
        /// </summary>
        [Header("Rewards")]
        [SerializeField] List<SpinReward> rewards;
        [SerializeField] GameObject[] rewardsUI;
        [SerializeField] Color highlightColor;
        public AnimationCurve speedCurve;

        public Image Glow;
        public GameObject GlowPivot;
        public AudioSource SlotMachineWin;
        public AudioSource BoutonClic;
        int AnimSlots = 0;
        AudioSource AudioTac;

        /*************
        * RectTransform
        *************/
        public RectTransform[] arrow;

        /*************
        * SERIALIZE FIELDS
        *************/
        [Range(0, 10)]
        [SerializeField] float spinTotalTime = 0;
        [Range(0, 10)]
        [SerializeField] int minTurns;
        [Range(.1f, 3)]
        [SerializeField] float hoverScale;

        IEnumerator AnimSlot()
        {
            // Pulses the slots in reverse order starting from index 7. It restarts itself by name
            // so that StopCoroutine("AnimSlot") in Spin can stop the chain.
            rewardsUI[7 - AnimSlots].transform.DOScaleX(.6f, .12f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(.075f);
            rewardsUI[7 - AnimSlots].transform.DOScaleY(.6f, .06f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(.075f);
            rewardsUI[7 - AnimSlots].transform.DOScaleX(.5f, .12f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(.075f);
            rewardsUI[7 - AnimSlots].transform.DOScaleY(.5f, .06f).SetEase(Ease.InOutSine);
            AnimSlots++;
            if (AnimSlots >= rewardsUI.Length)
            {
                AnimSlots = 0;
            }
            StartCoroutine("AnimSlot");
        }

        public void Reset()
        {
            AudioTac = GetComponent<AudioSource>();

            foreach (RectTransform arrow in arrow)
            {
                arrow.transform.rotation = Quaternion.identity;
            }

            foreach (GameObject item in rewardsUI)
            {
                // Slots rest at half scale. Spin grows the current slot to hoverScale times that
                // and eases the others back.
                item.transform.localScale = Vector3.one / 2;
            }

            Glow.color = new Color(1, 1, 1, 0);
            StartCoroutine("AnimSlot");
        }

        public IEnumerator Spin(Action<SpinReward> callback, Action<SpinReward> onPrizeSet, bool tweaked)
        {
            BoutonClic.Play();

            StopCoroutine("AnimSlot");

            /* Init */
            float spinTime = 0;
            // For example, a random angle of 100 gives (360 - 100) % 360 = 260, and 260 / 45 gives
            // slot 5; an angle of 0 gives slot 0. The arrow turns clockwise by this angle, which
            // is why the angle is subtracted from 360.
            int randomGift = tweaked ? TWEAKED_FTUE_REWARD : UnityEngine.Random.Range(0, 360);
            int randomGiftIndex = ((360 - randomGift) % 360) / 45;

            /* Notify prize set */

            if (onPrizeSet != null)
            {
                onPrizeSet(rewards[randomGiftIndex]);
            }

            /* Spin !*/
            int currentRewardIndex = 0;
            int statecount = 0;
            while (spinTime < spinTotalTime)
            {
                spinTime += Time.deltaTime;

                for (int i = 0; i < arrow.Length; i++)
                {
                    // Eases from 0 to minTurns full turns plus randomGift as speedCurve is
                    // evaluated over the normalized time. The negative z makes the turn clockwise,
                    // so Unity reads the angle back as 360 minus it.
                    float rotationAngle = Mathf.Lerp(0, (360 * minTurns) + randomGift, speedCurve.Evaluate(spinTime / spinTotalTime));
                    arrow[i].transform.localEulerAngles = new Vector3(0, 0, -rotationAngle);
                }

                // The current slot is read back from the arrow's 0 to 360 euler angle, at 45
                // degrees per slot.
                currentRewardIndex = (int)(arrow[0].transform.localEulerAngles.z / 45);
                if (statecount != currentRewardIndex)
                {
                    // Plays a tick only when the clip is not within its first 0.03 s, and lowers
                    // the pitch from 1.4 to 0.9 as the spin runs out.
                    if (AudioTac.time > .03f || AudioTac.time == 0)
                    {
                        AudioTac.pitch = Mathf.Lerp(1.4f, .9f, spinTime / spinTotalTime);
                        AudioTac.Play();
                    }
                    statecount = currentRewardIndex;
                }

                for (int i = 0; i < rewardsUI.Length; i++)
                {
                    if (i == currentRewardIndex)
                    {
                        // Lerping by Time.deltaTime * 15 each frame eases the scale towards its
                        // target instead of jumping.
                        rewardsUI[i].transform.localScale = Vector3.Lerp(rewardsUI[i].transform.localScale, Vector3.one / 2 * hoverScale, Time.deltaTime * 15);
                        if (rewardsUI[i].transform.childCount != 0 && rewardsUI[i].transform.GetChild(0).transform.GetComponent<Text>())
                        {
                            rewardsUI[i].transform.GetChild(0).transform.GetComponent<Text>().color = highlightColor;
                        }

                    }

                    else
                    {
                        rewardsUI[i].transform.localScale = Vector3.Lerp(rewardsUI[i].transform.localScale, Vector3.one / 2, Time.deltaTime * 15);
                        if (rewardsUI[i].transform.childCount != 0 && rewardsUI[i].transform.GetChild(0).transform.GetComponent<Text>())
                        {
                            rewardsUI[i].transform.GetChild(0).transform.GetComponent<Text>().color = Color.white;
                        }

                    }
                }
                // If spinTotalTime is 0, the loop never runs and the arrows are not turned.
                yield return new WaitForEndOfFrame();
            }

            // The arrow has landed on the slot announced to onPrizeSet; the float angle read back
            // can fall just short of a slot's edge.
            currentRewardIndex = randomGiftIndex;

            SlotMachineWin.Play();

            // Turns the glow pivot by 45 degrees per slot so the glow sits over the winning slot.
            GlowPivot.transform.localEulerAngles = new Vector3(0, 0, currentRewardIndex * 45);

            Glow.DOColor(Color.white, .1f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(.1f);
            Glow.DOColor(new Color(1, 1, 1, 0), .1f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(.1f);
            Glow.DOColor(Color.white, .1f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(.1f);
            Glow.DOColor(new Color(1, 1, 1, 0), .1f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(.1f);
            Glow.DOColor(Color.white, .1f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(.1f);
            Glow.DOColor(new Color(1, 1, 1, 0), .1f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(.1f);
            Glow.DOColor(Color.white, .1f).SetEase(Ease.InOutSine);
            Glow.DOColor(new Color(1, 1, 1, 0), .1f).SetEase(Ease.InOutSine);

            if (callback != null)
            {
                // Pays the slot the arrow landed on, the one given to onPrizeSet.
                callback(rewards[currentRewardIndex]);
            }

        }
    }
}
