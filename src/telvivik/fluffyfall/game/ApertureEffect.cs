/*
 * Animates a ring of points that close like an iris as the player nears the tube element. Once
 * popped, a coroutine turns the player's distance between two gameplay thresholds into a smoothed
 * 0 to 1 slider each frame and rotates every point by it; depopping stops the coroutine. Outside
 * play mode, Update poses the same points from an inspector slider instead.
 */
using System.Collections;
using UnityEngine;

namespace telvivik.fluffyfall.game
{
    [ExecuteInEditMode()]
    public class ApertureEffect : TubeElement
    {
        private float activationDistance;
        private float activatedDistance;
        public GameObject[] points;

        [SerializeField, Range(0,1)] private float editorSlider;
        private float slider = 0;

        public override void OnPop()
        {
            activationDistance = GameManager.Instance.CurrentGameplay.irisStartClosureDistance;
            activatedDistance = GameManager.Instance.CurrentGameplay.irisEndClosureDistance;
            StartCoroutine(PopedUpdate());
        }

        public override void OnDepop()
        {
            StopAllCoroutines();
        }

		public void Update()
		{
            if (!Application.isPlaying)
            {
                for (int i = 0; i < points.Length; i++)
                {
                    points[i].transform.localEulerAngles = new Vector3(0, Mathf.Lerp(-25f, -75f, editorSlider), 5);
                }
            }
        }

		IEnumerator PopedUpdate()
        {
            while(true)
            {
                var distance = (transform.position - GameManager.Instance.Fluffy.transform.position).magnitude;
                // Clamping to the range between activatedDistance and activationDistance keeps the
                // target between 0 when far and 1 when near. For example, thresholds 40 and 10 at
                // distance 25 give 1 - 15/30 = 0.5.
                distance = distance > activationDistance ? activationDistance : distance;
                distance = distance < activatedDistance ? activatedDistance : distance;
                slider = Mathf.Lerp(slider, 1 - (distance - activatedDistance) / (activationDistance - activatedDistance), Time.deltaTime * 10);
                for (int i = 0; i < points.Length; i++)
                {
                    points[i].transform.localEulerAngles = new Vector3(0, Mathf.Lerp(-30f, -72f, slider), 1);
                }
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
