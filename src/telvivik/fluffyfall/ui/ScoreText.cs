/*
 * Shows the score and best score as separate per-digit Text fields and shows the gold count with a
 * scale pop tween. Setting Score can also move BestScore, and each property setter redraws its own
 * texts. Digits are zero-padded to three, and the fourth and fifth digit fields appear only from
 * 1000 and 10000. BlackTexts and WhiteTexts switch the labels between dimmed and full opacity.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using quarefen.core;
using telvivik.fluffyfall.services.save;

namespace telvivik.fluffyfall.ui
{
    public class ScoreText : MonoBehaviour
    {
        [Header("Score")]
        [SerializeField]
        Text Scoretext1;

        [SerializeField]
        Text Scoretext2;

        [SerializeField]
        Text Scoretext3;

        [SerializeField]
        Text Scoretext4;

        [SerializeField]
        Text Scoretext5;

        [SerializeField]
        Text bestScore;

        private int scoreValue;
        private string scoreValueString;
        /// <summary>
        /// Each set redraws the digits. A value above BestScore raises BestScore. Setting 0 reloads
        /// BestScore from the save service's stored best score, so a new run shows the saved best
        /// rather than the last in-memory value.
        /// </summary>
        public int Score
        {
            get
            {
                return scoreValue;
            }
            set
            {
                this.scoreValue = value;
                if (scoreValue > BestScore)
                {
                    BestScore = scoreValue;
                }
                if (scoreValue == 0)
                    BestScore = Services.GetService<SaveService>().Save.BestScore;

                UpdateScore();
            }
        }

        [Header("BestScore")]
        [SerializeField]
        Text BScoretext1;

        [SerializeField]
        Text BScoretext2;

        [SerializeField]
        Text BScoretext3;

        [SerializeField]
        Text BScoretext4;

        [SerializeField]
        Text BScoretext5;

        private int bestScoreValue;

        private string bestScoreValueString;

        [Header("Gold")]
        [SerializeField]
        Text Goldtext;

        [SerializeField]
        public Transform Goldpanel;

        [SerializeField]
        [Range(0f, 2f)]
        private float goldScale;

        [SerializeField]
        [Range(0f, 1f)]
        private float goldScaleTime;

        [SerializeField]
        GameObject moreGoldGO;

        [SerializeField]
        GameObject goldMultiplierGO;

        private int goldValue;
        private string goldString;

        private Vector3 initialScale;

        private void Awake()
        {
            // The captured scale belongs to Goldtext, yet UpdateGold uses it as both the start
            // base and the end target of Goldpanel's scale tween.
            initialScale = Goldtext.transform.localScale;
        }

        public int BestScore
        {
            get
            {
                return bestScoreValue;
            }
            set
            {
                bestScoreValue = value;
                UpdateBestScore();
            }
        }

        public int Gold
        {
            get
            {
                return goldValue;
            }
            set
            {
                this.goldValue = value;
                UpdateGold();
            }
        }

        /// <summary>
        /// Builds a zero-padded string and spreads it over the digit fields from left to right. For
        /// example, 7 becomes "007", 42 becomes "042", and 1234 stays "1234", with "4" going into
        /// Scoretext4. Only the first five characters are ever shown.
        /// </summary>
        void UpdateScore()
        {
            if (Score >= 100)
            {
                scoreValueString = Score.ToString();
            }
            if (Score >= 10 && Score < 100)
            {
                scoreValueString = "0" + Score.ToString();
            }
            if (Score < 10)
            {
                scoreValueString = "00" + Score.ToString();
            }
            Scoretext1.text = scoreValueString.Substring(0, 1);
            Scoretext2.text = scoreValueString.Substring(1, 1);
            Scoretext3.text = scoreValueString.Substring(2, 1);
            // The higher digit fields are disabled below their thresholds, so a digit left over
            // from an earlier, larger score does not stay visible.
            if (Score >= 1000)
            {
                Scoretext4.enabled = true;
                Scoretext4.text = scoreValueString.Substring(3, 1);
            }
            else
            {
                Scoretext4.enabled = false;
            }
            if (Score >= 10000)
            {
                Scoretext5.enabled = true;
                Scoretext5.text = scoreValueString.Substring(4, 1);
            }
            else
            {
                Scoretext5.enabled = false;
            }
        }


        /// <summary>
        /// Same padding and digit split as UpdateScore, applied to bestScoreValue and the
        /// BScoretext fields. For example, a best score of 15 shows as 0, 1 and 5, with the fourth
        /// and fifth fields hidden.
        /// </summary>
        void UpdateBestScore()
        {
            if (bestScoreValue >= 100)
            {
                bestScoreValueString = bestScoreValue.ToString();
            }
            if (bestScoreValue >= 10 && bestScoreValue < 100)
            {
                bestScoreValueString = "0" + bestScoreValue.ToString();
            }
            if (bestScoreValue < 10)
            {
                bestScoreValueString = "00" + bestScoreValue.ToString();
            }
            BScoretext1.text = bestScoreValueString.Substring(0, 1);
            BScoretext2.text = bestScoreValueString.Substring(1, 1);
            BScoretext3.text = bestScoreValueString.Substring(2, 1);
            if (bestScoreValue >= 1000)
            {
                BScoretext4.enabled = true;
                BScoretext4.text = bestScoreValueString.Substring(3, 1);
            }
            else
            {
                BScoretext4.enabled = false;
            }
            if (bestScoreValue >= 10000)
            {
                BScoretext5.enabled = true;
                BScoretext5.text = bestScoreValueString.Substring(4, 1);
            }
            else
            {
                BScoretext5.enabled = false;
            }
        }

        /// <summary>
        /// DOKill stops any running tween first, so rapid gold changes restart the pop instead of
        /// stacking tweens. With goldScale 1.5 the panel jumps to 1.5 times initialScale and eases
        /// back to initialScale over goldScaleTime seconds.
        /// </summary>
        void UpdateGold()
        {
            Goldpanel.transform.DOKill();
            this.Goldpanel.transform.localScale = this.goldScale * this.initialScale;

            this.Goldpanel.transform.DOScale(this.initialScale, this.goldScaleTime);

            // For example, a Gold value of 250 displays as "250 G".
            Goldtext.text = Gold + " G";
        }

        public void DisplayGoldMultipler(bool display)
        {
            this.goldMultiplierGO.SetActive(display);
        }

        public void DisplayMoreGold(bool display)
        {
            this.moreGoldGO.SetActive(display);
        }

        /// <summary>
        /// Dims the labels to 0.3 alpha and leaves the fourth and fifth digit fields of both scores
        /// untouched. Gold keeps its yellow hue and is only faded.
        /// </summary>
        public void BlackTexts()
        {
            this.Scoretext1.color = new Color(1, 1, 1, 0.3f);
            this.Scoretext2.color = new Color(1, 1, 1, 0.3f);
            this.Scoretext3.color = new Color(1, 1, 1, 0.3f);
            this.bestScore.color = new Color(1, 1, 1, 0.3f);
            this.BScoretext1.color = new Color(1, 1, 1, 0.3f);
            this.BScoretext2.color = new Color(1, 1, 1, 0.3f);
            this.BScoretext3.color = new Color(1, 1, 1, 0.3f);
            this.Goldtext.color = new Color(1, 0.89f, 0f, 0.3f);
        }

        /// <summary>
        /// Restores full opacity on the same set of labels that BlackTexts dims, with gold
        /// returning to opaque yellow.
        /// </summary>
        public void WhiteTexts()
        {
            this.Scoretext1.color = Color.white;
            this.Scoretext2.color = Color.white;
            this.Scoretext3.color = Color.white;
            this.bestScore.color = Color.white;
            this.BScoretext1.color = Color.white;
            this.BScoretext2.color = Color.white;
            this.BScoretext3.color = Color.white;
            this.Goldtext.color = new Color(1, 0.89f, 0f, 1);
        }
    }
}
