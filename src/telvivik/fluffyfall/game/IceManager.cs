/*
 * Tracks an ice level from 0 to 1 and pushes every change to the screen effect, the character's
 * appearance and a looping sound's volume; Init must run first because UpdateIceLevel uses the
 * references it sets. A hit through AddIce() stops any running fill and fade-out, fills ice over a
 * short fade-in and then chains a fade-out back toward zero, and a cooldown ignores further hits
 * in between. AddIce(amount) adds a direct amount and starts a fade-out only when none is pending.
 */
using System.Collections;
using quarefen.core;
using telvivik.fluffyfall.effects;
using telvivik.fluffyfall.missions;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;
using UnityEngine;

namespace telvivik.fluffyfall.game
{
    public class IceManager : MonoBehaviour
    {
        [SerializeField, Range(0, 1)]
        private float IceFadeInTime;
        [SerializeField, Range(0, 10)]
        private float IceFadeOutTime;
        [SerializeField] private AudioSource IceLoopAudio;
        [SerializeField, Range(0, 1)]
        private float fillIceRate = 0.33f;
        [SerializeField, Range(0, 1)]
        private float hitTimeCooldown = 0.3f;
        [SerializeField, Range(0, 1)]
        private float iceResistanceMultiplier = 0.3f;

        private float currentIceFill;
        public float IceLevel => currentIceFill;

        private Coroutine IceFadeOutCoroutine;
        private Coroutine IceFadeInCoroutine;

        /// <summary>
        /// A hit clears this flag and CoolDownTime restores it after hitTimeCooldown seconds. Hits
        /// inside that window are ignored entirely, including the mission notification.
        /// </summary>
        private bool CanTriggerIceAgain = true;

        private FluffyAppearanceController fluffyAppearance;
        private IceEffectManager iceScreen;

        private SaveService saveService;

        public void Init(IceEffectManager iceScreen, FluffyAppearanceController fluffyAppearance)
        {
            saveService = Services.GetService<SaveService>();
            this.fluffyAppearance = fluffyAppearance;
            this.iceScreen = iceScreen;
        }

        /// <summary>
        /// Stops the fill and the fade-out, so no ice is added after the reset.
        /// </summary>
        public void ResetIce()
        {
            if(IceFadeOutCoroutine != null)
                StopCoroutine(IceFadeOutCoroutine);
            if(IceFadeInCoroutine != null)
                StopCoroutine(IceFadeInCoroutine);
            IceFadeOutCoroutine = null;

            UpdateIceLevel(0);
        }

        public void AddIce()
        {
            if (!CanTriggerIceAgain)
                return;

            MissionsAndAchievementsManager.Instance.OnHitIce();
            CanTriggerIceAgain = false;
            if (IceFadeOutCoroutine != null)
                StopCoroutine(IceFadeOutCoroutine);
            if (IceFadeInCoroutine != null)
                StopCoroutine(IceFadeInCoroutine);
            IceFadeInCoroutine = StartCoroutine(FadeInIce());
            StartCoroutine(CoolDownTime());
        }

        /// <summary>
        /// Adds a direct amount, clamped to [0,1], and starts a fade-out only if none is set to
        /// run.
        /// </summary>
        public void AddIce(float amount)
        {
            UpdateIceLevel(Mathf.Clamp(currentIceFill + amount, 0, 1));
            // The handle is cleared when a fade-out ends or is reset, so a later amount decays
            // too.
            if (IceFadeOutCoroutine == null)
                IceFadeOutCoroutine = StartCoroutine(FadeOutIce());
        }

        IEnumerator CoolDownTime()
        {
            yield return new WaitForSeconds(hitTimeCooldown);
            CanTriggerIceAgain = true;
        }

        IEnumerator FadeInIce()
        {
            float startTime = Time.time;
            // Zero on the first pass, so the loop first pushes the current level unchanged. Each
            // later pass adds the share for the previous frame.
            float fillRate = 0;

            while (Time.time - startTime < IceFadeInTime)
            {
                UpdateIceLevel(Mathf.Clamp(currentIceFill + fillRate, 0, 1));
                yield return new WaitForEndOfFrame();

                // Each frame adds deltaTime * fillIceRate / IceFadeInTime, so a whole fade-in adds
                // about fillIceRate. For example, 0.33 over 0.5 s at 60 fps adds 0.011 per frame
                // for 30 frames. An ice-resistant skin scales this by iceResistanceMultiplier, so
                // 0.3 gives about 0.1 in total.
                if (GameManager.Instance.Fluffy.Appearance.Skin.HasAttribute(Attribute.iceResistant))
                    fillRate = (Time.deltaTime * fillIceRate * iceResistanceMultiplier) / IceFadeInTime;
                else
                    fillRate = (Time.deltaTime * fillIceRate) / IceFadeInTime;
            }

            // The fade-out starts only after the fill ends, and its handle is kept so a new hit
            // can stop it.
            IceFadeOutCoroutine = StartCoroutine(FadeOutIce());
        }

        IEnumerator FadeOutIce()
        {
            float startfadeouttime = Time.time;
            float fadeOutfillStep = 0;

            while (Time.time - startfadeouttime < IceFadeOutTime)
            {
                UpdateIceLevel(Mathf.Clamp(currentIceFill - fadeOutfillStep, 0, 1));
                yield return new WaitForEndOfFrame();
                // Ends early once the level reaches zero instead of running the full
                // IceFadeOutTime.
                if (currentIceFill < float.Epsilon)
                    break;
                // Each frame removes deltaTime / IceFadeOutTime, so a full level drains in
                // IceFadeOutTime seconds. For example, 5 s at 60 fps removes about 0.0033 per
                // frame.
                fadeOutfillStep = Time.deltaTime / IceFadeOutTime;
            }
            IceFadeOutCoroutine = null;
        }

        void UpdateIceLevel(float newFillRate)
        {
            currentIceFill = newFillRate;
            iceScreen.SetIceLevel(currentIceFill);
            fluffyAppearance.SetIceLevel(currentIceFill);
            IceLoopAudio.volume = Mathf.Lerp(0, 1, currentIceFill);
        }
    }
}
