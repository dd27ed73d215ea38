/*
 * Runs a pick-one-of-four card screen. The four rewards from LuckyCardsRemoteData are shuffled
 * onto the cards, and the cards pulse in turn until one is clicked. Then every card is flipped
 * with the chosen one highlighted, and its reward goes to the callback given to LaunchScreen.
 * LaunchScreen must be called first, because it stores that callback and starts the setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using quarefen.core.remote;
using telvivik.fluffyfall.luckyspin;
using telvivik.fluffyfall.remote;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.luckcards
{
    public class LuckyCardManager : MonoBehaviour
    {
        /// <summary>
        /// cards and cardsText are indexed together, one label per card.
        /// </summary>
        [SerializeField] private Button[] cards;
        [SerializeField] private Text[] cardsText;
        /// <summary>
        /// Index 0 tints the card face and index 1 its shadow and outline. WinColors is used for
        /// the picked card and LooseColors for the others.
        /// </summary>
        [SerializeField] private Color[] WinColors;
        [SerializeField] private Color[] LooseColors;
        [SerializeField] private AudioSource CardFlip;
        [SerializeField] private AudioSource SlotMachineWin;
        [SerializeField] private RectTransform Glow;

        private Image GlowImage;
        private float rotation = 0.0f;

        private Action<SpinReward> OnCardSelected;


        public void LaunchScreen(Action<SpinReward> callback)
        {
            OnCardSelected = callback;
            Init();
        }


        private void Init()
        {
            // GlowImage is cached here, so Init must run before GlowEffect. The glow starts fully
            // transparent.
            GlowImage = Glow.GetComponent<Image>();
            GlowImage.color = new Color(1,1,0,0);

            Randomize();
            StartCoroutine(AnimCards());
        }

        private void Randomize()
        {
            List<SpinReward> rewards = new List<SpinReward>();

            LuckyCardsRemoteData data = RemoteModels.GetRemoteModel<LuckyCardsRemoteData>();
            rewards.Add((SpinReward) data.Card1Reward);
            rewards.Add((SpinReward) data.Card2Reward);
            rewards.Add((SpinReward) data.Card3Reward);
            rewards.Add((SpinReward) data.Card4Reward);

            // Draws a random remaining reward for each card, from the last card to the first,
            // which shuffles them. With i = 4, Random.Range picks an index from 0 to 3 for card 3.
            // The drawn reward is then removed so none repeats.
            for (int i = 4; i > 0; i--)
            {
                var rand = UnityEngine.Random.Range(0, i);
                InitCard(i - 1, rewards[rand]);
                rewards.RemoveAt(rand);
            }
        }

        private void InitCard(int cardIndex, SpinReward reward)
        {
            // Shows the reward's numeric value, so a reward whose value is 50 reads "50 G".
            cardsText[cardIndex].text = ((int)reward).ToString() + " G";
            cards[cardIndex].onClick.AddListener(() =>
            {
               FlipCards(cardIndex, reward);
            });
        }

        private IEnumerator AnimCards()
        {
            int index = 0;
            // Loops forever, pulsing one card after another and wrapping back to the first. Only
            // StopAllCoroutines in FlipCards ends it.
            while (true) {
                yield return AnimCardCoroutine(cards[index]);
                index = (index + 1) % cards.Length;
            }
        }
        private IEnumerator AnimCardCoroutine(Button card)
        {
            card.transform.DOScaleX(1.075f, 0.15f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(0.075f);

            card.transform.DOScaleY(1.075f, 0.075f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(0.075f);

            card.transform.DOScaleX(1.0f, 0.15f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(0.075f);

            card.transform.DOScaleY(1.0f, 0.075f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(0.1f);
        }

        private IEnumerator FlipCard(int cardIndex, bool selectedCard)
        {
            // The 180 degree turn takes 0.5 s. The face is swapped at the 0.25 s midpoint, when
            // the card is edge-on, so the change is not seen.
            cards[cardIndex].transform.DORotate(Vector3.up * 180, 0.5f, RotateMode.Fast).SetEase(Ease.InOutSine); 
            cards[cardIndex].transform.DOScale(1.075f, 0.25f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(0.25f);

            if (!selectedCard)
            {
                cards[cardIndex].transform.DOScale(1.0f, 0.25f).SetEase(Ease.InOutSine);
            }
            // Mirrors the front child horizontally so it does not read backwards after the Y
            // rotation, and inverts the shadow offset for the same reason.
            cards[cardIndex].transform.GetChild(1).transform.localScale = new Vector3(-1,1,1);
            cards[cardIndex].GetComponent<Shadow>().effectDistance = new Vector2(-12,-12);
            cards[cardIndex].transform.GetChild(0).gameObject.SetActive(false);
            cards[cardIndex].transform.GetChild(1).gameObject.SetActive(true);
            Color backColor = selectedCard ? WinColors[0] : LooseColors[0];
            Color frontColor = selectedCard ? WinColors[1] : LooseColors[1];
            cards[cardIndex].GetComponent<Image>().color = backColor;
            cards[cardIndex].GetComponent<Shadow>().effectColor = frontColor;
            cards[cardIndex].transform.GetChild(1).transform.GetChild(0).GetComponent<Shadow>().effectColor = frontColor;
            cards[cardIndex].transform.GetChild(1).transform.GetChild(0).GetComponent<Outline>().effectColor = frontColor;

        }

        private void FlipCards(int selectedCard, SpinReward reward)
        {
            // Stops the idle pulse and disables every Button, so a second click cannot start
            // another flip.
            StopAllCoroutines();
            foreach (Button card in cards) {
                card.enabled = false;
            }
            StartCoroutine(FlipCardsCoroutine(selectedCard, reward));
        }
        private IEnumerator FlipCardsCoroutine(int selectedCardIndex, SpinReward reward)
        {
            StartCoroutine(FlipCard(selectedCardIndex, true));
            StartCoroutine(GlowEffect(selectedCardIndex));

            CardFlip.Play();

            yield return new WaitForSeconds(0.5f);
            CardFlip.Play();

            // The other three cards are found by wrapping around four indexes. For example,
            // picking card 2 flips cards 3, 0 and 1 half a second after it.
            StartCoroutine(FlipCard((selectedCardIndex + 1) % 4, false));
            StartCoroutine(FlipCard((selectedCardIndex + 2) % 4, false));
            StartCoroutine(FlipCard((selectedCardIndex + 3) % 4, false));

            yield return new WaitForSeconds(1.7f);

            // The 1.7 s wait lets the flips and the glow finish before the reward is reported.
            if (OnCardSelected != null) {
                OnCardSelected(reward);
            }

        }

        private IEnumerator GlowEffect(int selectedCardIndex)
        {
            // Puts the glow over the picked card, then, after a 0.15 s delay, blinks its alpha
            // three times in 0.1 s steps.
            Glow.transform.position = cards[selectedCardIndex].transform.position;
            yield return new WaitForSeconds(0.15f);

            SlotMachineWin.Play();

            GlowImage.DOColor(new Color(1,1,0.5f,1), 0.1f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(0.1f);

            GlowImage.DOColor(new Color(1,1,0.5f,0), 0.1f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(0.1f);

            GlowImage.DOColor(new Color(1,1,0.5f,1), 0.1f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(0.1f);

            GlowImage.DOColor(new Color(1,1,0.5f,0), 0.1f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(0.1f);

            GlowImage.DOColor(new Color(1,1,0.5f,1), 0.1f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(0.1f);

            GlowImage.DOColor(new Color(1,1,0.5f,0), 0.1f).SetEase(Ease.InOutSine);
        }
    }
}
