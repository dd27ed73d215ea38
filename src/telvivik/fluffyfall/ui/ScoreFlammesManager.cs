/*
 * Shows a score together with a flame effect tinted by the score step it reached.
 */
using telvivik.fluffyfall.game;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    public class ScoreFlammesManager : MonoBehaviour
    {
        private Animator flammesAnimator;
        private Text scoreText;

        [SerializeField]
        private RawImage flamesImage;

        private static string SHOW_FLAMES = "ShowFlammes";

        // Start is called before the first frame update
        void Start()
        {
            // Components are cached in Start, so the show methods work only after it has run.
            flammesAnimator = GetComponent<Animator>();
            scoreText = GetComponentInChildren<Text>();
        }

        /// <summary>
        /// Writes the score as text, then plays the flames for that step.
        /// </summary>
        public void ShowScoreFlammesDisplay(int score, ScoreSteps.ScoreStep data)
        {
            scoreText.text = score.ToString();
            ShowFlames(data);
        }

        public void ShowFlames(ScoreSteps.ScoreStep data)
        {
            // The step's ps2Color goes into the material's _TintColor property, then the
            // ShowFlammes trigger starts the animation.
            flamesImage.material.SetColor("_TintColor", data.ps2Color);
            flammesAnimator.SetTrigger(SHOW_FLAMES);
        }
    }
}
