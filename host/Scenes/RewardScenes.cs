using telvivik.fluffyfall.luckcards;
using UnityEngine;
using UnityEngine.UI;
using static host.SceneKit;

namespace host {
	/// <summary>
	/// The lucky cards, "LuckCard", loaded additively by LuckyCardLauncher: four cards face down (a back and a front
	/// child; the front's first child is the gold label), a glow that moves to the picked card.
	/// </summary>
	public static class RewardScenes {
		public const string LuckCard = "LuckCard";

		public static void Register() {
			Engine.SceneBuilders[LuckCard] = scene => LuckCardScene();
		}

		static void LuckCardScene() {
			GameObject screen = MenuScenes.Screen(LuckCard, null, typeof(LuckyCardManager));
			Button[] cards = new Button[4];
			Text[] labels = new Text[4];
			for (int i = 0; i < cards.Length; i++) {
				GameObject card = Make("card" + i, screen.transform, typeof(Image), typeof(Shadow), typeof(Button));
				Make("back", card.transform, typeof(Image));
				GameObject front = Make("front", card.transform, typeof(Image));
				labels[i] = Make("gold", front.transform, typeof(Text), typeof(Shadow), typeof(Outline)).GetComponent<Text>();
				front.SetActive(false);
				cards[i] = card.GetComponent<Button>();
			}
			screen.GetComponent<LuckyCardManager>().Set("cards", cards).Set("cardsText", labels)
				.Set("WinColors", new[] { Color.yellow, new Color(1f, 0.6f, 0f, 1f) }).Set("LooseColors", new[] { Color.gray, Color.black })
				.Set("Glow", Make("Glow", screen.transform, typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>());
			Wire(screen);
		}
	}
}
