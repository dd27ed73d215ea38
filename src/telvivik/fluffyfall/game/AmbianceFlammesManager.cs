/*
 * Drives a fire ambiance made of two particle systems and two audio sources. Each score step
 * recolors both particle systems and plays a one-shot fire sound. The first step also starts a
 * looping fire sound that fades in. Stopping, either at once or after a delay, cancels any running
 * fade, applies the given colors and silences both sounds. The isFireSoundPlaying flag ties these
 * together: it keeps a second fade-in from starting and tells ResumeFlammes whether the loop
 * should restart after a pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace telvivik.fluffyfall.game {
    public class AmbianceFlammesManager : MonoBehaviour {

        [SerializeField]
        private ParticleSystem ps1;
        [SerializeField]
        private ParticleSystem ps2;
        [SerializeField]
        private AudioSource fireLoopSound;
        [SerializeField]
        private AudioSource fireOneShotSound;

        private bool isFireSoundPlaying = false;

        private void OnEnable() {

            var height = Screen.height;
            var width = Screen.width;

            // This stretches the Y scale by the screen aspect. For example, on a 1080x1920 screen
            // with an X scale of 1, Y becomes 0.5625. Z is set to 0.
            transform.localScale = new Vector3(transform.localScale.x, transform.localScale.x * width / height, 0);
        }


        public void SetFlammesColor(ScoreSteps.ScoreStep data) {

            var main = ps1.main;
            var grad = main.startColor;
            grad.colorMin = data.ps1colorMin;
            grad.colorMax = data.ps1colorMax;
            main.startColor = grad;

            var main2 = ps2.main;
            var grad2 = main2.startColor;
            grad2.color = data.ps2Color;
            main2.startColor = grad2;

            // The volume is restored here because StopFlammes sets it to 0.
            fireOneShotSound.volume = 1f;
            fireOneShotSound.Play();


            // Later steps only recolor and play the one-shot, so the loop is not restarted and
            // faded in again.
            if (!isFireSoundPlaying) {
                StartCoroutine(FadeInFlammesCoroutine());
            }
        }

        private IEnumerator FadeInFlammesCoroutine() {
            isFireSoundPlaying = true;
            fireLoopSound.Play();
            float startTime = Time.time;
            while (Time.time - startTime < 0.5f) {
                // The volume ramps linearly from 0 toward 1 over half a second. At 0.25 s it is
                // 0.5.
                fireLoopSound.volume = (Time.time - startTime) * 2f;
                yield return new WaitForEndOfFrame();
            }
        }
        public void StopFlammes(float delay, ScoreSteps.ScoreStep data) {
            StartCoroutine(StopFlammesCoroutine(delay, data));
        }
        private IEnumerator StopFlammesCoroutine(float delay, ScoreSteps.ScoreStep data) {
            yield return new WaitForSeconds(delay);
            StopFlammes(data);
        }
        public void StopFlammes(ScoreSteps.ScoreStep data) {
            // This cancels any fade-in still running, so it cannot raise the loop volume again
            // after the stop.
            StopAllCoroutines();
            var main = ps1.main;
            var grad = main.startColor;
            grad.colorMin = data.ps1colorMin;
            grad.colorMax = data.ps1colorMax;
            main.startColor = grad;

            var main2 = ps2.main;
            var grad2 = main2.startColor;
            grad2.color = data.ps2Color;
            main2.startColor = grad2;

            isFireSoundPlaying = false;

            fireLoopSound.Stop();
            fireOneShotSound.volume = 0f;
            fireLoopSound.volume = 0f;
        }
        /// <summary>
        /// Only the loop is paused. The flag stays set, so ResumeFlammes knows to play it again.
        /// </summary>
        public void PauseFlammes(ScoreSteps.ScoreStep data) {
            fireLoopSound.Pause();
        }
        public void ResumeFlammes() {
            if (isFireSoundPlaying) {
                fireLoopSound.Play();
            }
        }
    }
}
