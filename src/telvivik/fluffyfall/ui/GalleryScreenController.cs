using DG.Tweening;
using quarefen.core;
using quarefen.talvetia.commons;
using quarefen.tools.networking;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.gallery;

using telvivik.fluffyfall.iap;
using telvivik.fluffyfall.services;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;
using telvivik.fluffyfall.themes;
using telvivik.fluffyfall.world;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    /// <summary>
    /// Drives the gallery screen: counters, the theme strip, the select, buy and challenge buttons,
    /// and preview mode. When GalleryThemes raises OnThemeChanged, the 3D gallery is repopulated
    /// with that theme's skins. Focus changes from GalleryWorldManager refresh the name panel and
    /// the purchase buttons, and taps switch preview on and off. The back button has only one
    /// listener at a time; menu, preview and popup paths replace it through RemoveAllListeners and
    /// RemapBackButton. Gold and store purchases both end in IAPSkinCallback, which shows the
    /// turnaround screen and refreshes statuses when it returns.
    /// </summary>
    public class GalleryScreenController : HideableUI
    {
        #region SERIALIZABLE_FIELDS
        [Header("Gallery world")]
        [SerializeField]
        private Transform galleryCameraPos;
        public Transform GalleryCamPos { get { return galleryCameraPos; } }
        [SerializeField]
        private GalleryWorldManager galleryWorld;
        public GalleryWorldManager GalleryWorld { get { return galleryWorld; } }
        [Header("Gallery UI")]
        [SerializeField]
        private Animator menuAnimator;
        [SerializeField]
        private BuySecondaryButton secondaryBuyButton;
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private Button selectButton;

        private bool isInPreview;

        [SerializeField]
        private Text fluffiesCounter;
        [SerializeField]
        private Text rainbowCount;

        [SerializeField]
        private GalleryThemes themesPanel;

        [SerializeField]
        private BuyButton buyButton;

        [SerializeField]
        private Color iapButtonColor;
        [SerializeField]
        private Color goldButtonColor;

        [Header("Fluffy display")]
        [SerializeField]
        private FluffyGalleryController galleryFluffyTemplate;

        [SerializeField]
        private GalleryFluffyNamePanel namePanel;

        [Header("Buy settings")]
        [SerializeField]
        private bool showPrices = true;

        private SaveService saveService;

        /// <summary>
        /// Animator parameter hash computed once and shared by every instance.
        /// </summary>
        private static int MENU_IN = Animator.StringToHash("isIN");

        private bool preventThemeChangeFromGallery;

        [Header("Challenges settings")]
        [SerializeField]
        private ChallengeGalleryButton challengeButton;
        #endregion

        /// <summary>
        /// Skins focused while flagged new; the set stores each one once and is written to the save
        /// as old on select or on hide.
        /// </summary>
        private HashSet<Skin> skinsToOld = new HashSet<Skin>();

        #region GAME_MANAGEMENT_METHODS

        private void Start()
        {
            saveService = Services.GetService<SaveService>();

            // New-skin flags are saved as old before selecting and starting the game, so skins
            // seen in this visit lose their new marker.
            selectButton.onClick.AddListener(() => 
            {
                foreach(Skin s in skinsToOld)
                {
                    saveService.Save.SetSkinOld(s);
                }
                SelectSkin();
                ApplicationManager.Instance.StartGame();
            });

            Button bButton = buyButton.GetComponent<Button>();
            bButton.onClick.AddListener(() =>
            {
                BuySkinIAP();
            });
           
        }

        #endregion

        #region PUBLIC_METHODS        
        /// <summary>
        /// themesPanel.Init must come before Populate, because CurrentTheme and the theme maps are
        /// set there. OnThemeChanged is also subscribed again in DoShow, which removes it first to
        /// avoid duplicates.
        /// </summary>
        public void Init()
        {
            Kilogger.Debug("INIT GALLERY");
            saveService = Services.GetService<SaveService>();

            themesPanel.Init();
            UpdateCounters();

            // EVENT SUBSCRIPTIONS
            themesPanel.OnThemeChanged += OnThemeChanged;
            galleryWorld.OnChange += OnChange;
            galleryWorld.OnMove += OnMove;
            galleryWorld.OnTap += EnterPreview;
            galleryWorld.OnHitBorder += OnHitBorders;

            // INIT & POPULATION
            galleryWorld.Init(DataManager.Instance.Skins);
            galleryWorld.Populate(DataManager.Instance.Skins[themesPanel.CurrentTheme]);
        }

        public void PreSelectSkin(Skin skin)
        {
            // SetTheme raises no event, so the gallery is repopulated here directly, then the skin
            // is preselected and focused in that order.
            themesPanel.SetTheme(skin.themeId);
			galleryWorld.Populate(DataManager.Instance.Skins[themesPanel.CurrentTheme]);
            galleryWorld.PreSelectSkin(skin);
            galleryWorld.FocusSkin(skin);
        }
        #endregion

        #region PRIVATE_METHODS
        // ====== SHOW / HIDE =======================================================

        protected override void DoShow()
        {
            // Removing before adding leaves exactly one subscription, whether or not Init or an
            // earlier DoShow already added one.
            themesPanel.OnThemeChanged -= OnThemeChanged;
            themesPanel.OnThemeChanged += OnThemeChanged;

            menuAnimator.SetBool(MENU_IN, true);
            backButton.onClick.RemoveAllListeners();

            galleryWorld.Show();
            UpdateCounters();
            // Refreshes the secondary buy button after 0.4 seconds; the challenge name returned is
            // not shown here.
            this.DelayInvoke(()=> 
            {
                string challengeName = string.Empty;
                HandleSecondaryBuyButton(galleryWorld.FocusedSkin, IsSkinObtainedByChallenge(galleryWorld.FocusedSkin, out challengeName));
            }, 0.4f);
            backButton.onClick.AddListener(() => BackToMenu());

            // Aligns the theme strip with the focused skin one frame later; because SetTheme
            // raises no event, the gallery is not repopulated.
            this.DelayInvokeFrames(() => themesPanel.SetTheme(galleryWorld.FocusedSkin.themeId), 1);
        }

        protected override void DoHide()
        {
            // Unsubscribing keeps theme changes made while hidden from repopulating the gallery;
            // new flags are then saved and the set is cleared.
            themesPanel.OnThemeChanged -= OnThemeChanged;
            menuAnimator.SetBool(MENU_IN, false);
            foreach(Skin s in skinsToOld)
            {
                saveService.Save.SetSkinOld(s);
            }
            skinsToOld.Clear();
            saveService.SaveGame((bool success) =>
            {
                Kilogger.Debug("SAVING GAME ON EXIT GALLERY " + success);
            },true);
        }

        public void OnNativeBackButton()
        {
            // Routes the platform back key through whichever listener the current state installed.
            backButton.onClick.Invoke();
        }


        private void SelectSkin()
        {
            Skin s = galleryWorld.Select();
            saveService.Save.SetCurrentSkin(s.guid);
        }

        /// <summary>
        /// The dialog's answer picks the path, true for the store and false for gold; closing it
        /// restores the back button.
        /// </summary>
        private void BuyWithIAPOrGold()
        {
            Skin skin = GalleryWorld.FocusedSkin;
            UIManager.Instance.Popup.DisplayClosableDialog(DataManager.Instance.Translation["BUY GOLD OR IAP MESSAGE"],
                IAPManager.Instance.GetProductPrice(skin), skin.goldValue +" G", (bool iap) =>
            {
                if (!iap)
                {
                    BuyWithGold();
                }
                else
                {
                    StartCoroutine(BuySkinCoroutine());
                }
            }, () =>
            {
                RemapBackButton();
            }, iapButtonColor,goldButtonColor);
        }

        /// <summary>
        /// The back button is cleared during the purchase. Gold is removed, the skin is added, the
        /// gold display and save are updated, and then the store-success path is reused with the
        /// skin's guid. CanSpend is checked only by HandleSecondaryBuyButton before it wires this
        /// handler.
        /// </summary>
        private void BuyWithGold()
        {
            backButton.onClick.RemoveAllListeners();
            Skin skin = GalleryWorld.FocusedSkin;
            saveService.Save.RemoveGold(skin.goldValue);
            saveService.Save.AddSkin(skin, true , false);
            FindObjectOfType<GoldMainMenuManager>().UpdateGold();
            saveService.SaveGame((bool s) =>
            {
                Kilogger.Debug("SAVE GAME AFTER BUY WITH GOLD : " + s);
            },true);
            IAPSkinCallback(true,skin.guid);
        }

        /// <summary>
        /// Each failed check shows a popup whose OK restores the back button, because listeners
        /// were removed first.
        /// </summary>
        private void BuySkinIAP()
        {
            backButton.onClick.RemoveAllListeners();
            if (!InternetConnectivityChecker.Instance.IsConnectedToInternet)
            {
                UIManager.Instance.Popup.DisplayPopup(DataManager.Instance.Translation["NO INTERNET"],
                    DataManager.Instance.Translation["OK"],()=> { RemapBackButton(); });
                return;
            }
            if (!IAPManager.Instance.IsInitialized())
            {
                UIManager.Instance.Popup.DisplayPopup(DataManager.Instance.Translation["SHOP ERROR"],
                    DataManager.Instance.Translation["OK"], () => { RemapBackButton(); });
                return;
            }

            StartCoroutine(BuySkinCoroutine());
        }

        private IEnumerator BuySkinCoroutine()
        {
            UIManager.Instance.Popup.DisplayLoading(DataManager.Instance.Translation.GetTranslation("IAP PROCESSING"));
            // Waits 0.2 seconds after showing the loading popup before starting the purchase.
            yield return new WaitForSeconds(0.2f);
            IAPManager.Instance.BuyNonConsumable(galleryWorld.FocusedSkin, IAPSkinCallback);
        }

        private void IAPSkinCallback(bool success , string guid)
        {
            UIManager.Instance.Popup.HideLoading();
            // A failed purchase or a null guid both count as cancelled.
            if (!success || guid == null)
            {
                UIManager.Instance.Popup.DisplayPopup(DataManager.Instance.Translation["IAP CANCELED"],
                     DataManager.Instance.Translation["OK"], () => { RemapBackButton(); });
                return;
            }

            menuAnimator.SetBool(MENU_IN , false);
            UIManager.Instance.UICamera.Disable();
            // The menu is hidden and the UI camera disabled while the turnaround screen shows; the
            // callback passed to PrepareIAPUI refreshes ownership and counters and restores the
            // camera, menu and back button.
            UIManager.Instance.TurnaroundScreen.PrepareIAPUI(()=>
            {
                UpdateSkinStatuses();
                UpdateCounters();
                UIManager.Instance.UICamera.Enable();
                menuAnimator.SetBool(MENU_IN, true);
                RemapBackButton();
            });
            UIManager.Instance.TurnaroundScreen.Show(galleryWorld.FocusedSkin, false, true);
        }

        private void BackToMenu()
        {
            // Repopulates with the theme of the currently saved skin before hiding, so the gallery
            // matches the player's skin when reopened.
            galleryWorld.Populate(DataManager.Instance.Skins[saveService.Save.Skin.themeId]);
            galleryWorld.Hide();
            UIManager.Instance.ShowMainMenu();
        }

        /// <summary>
        /// Swaps the tap and back handlers from entering to exiting. For 0.3 seconds neither is
        /// attached, so taps and back presses in that window do nothing.
        /// </summary>
        private void EnterPreview()
        {
            isInPreview = true;
            galleryWorld.OnTap -= EnterPreview;
            galleryWorld.EnterPreview();
            backButton.onClick.RemoveAllListeners();
            StartCoroutine(EnterPreviewDelay());
        }

        private IEnumerator EnterPreviewDelay()
        {
            yield return new WaitForSeconds(0.3f);
            galleryWorld.OnTap += ExitPreview;
            backButton.onClick.AddListener(() => ExitPreview());
        }

        /// <summary>
        /// Mirror of EnterPreview; after 0.3 seconds a tap enters preview again and back returns to
        /// the menu.
        /// </summary>
        private void ExitPreview()
        {
            isInPreview = false;
            galleryWorld.OnTap -= ExitPreview;
            galleryWorld.ExitPreview();
            backButton.onClick.RemoveAllListeners();
            StartCoroutine(ExitPreviewDelay());
        }

        private IEnumerator ExitPreviewDelay()
        {
            yield return new WaitForSeconds(0.3f);
            galleryWorld.OnTap += EnterPreview;
            backButton.onClick.AddListener(() => BackToMenu());
        }

        private void OpenGatcha()
        {
            ApplicationManager.Instance.OpenGatcha();
        }

        /// <summary>
        /// Puts back the back action that matches the current mode after a popup or purchase
        /// cleared it.
        /// </summary>
        private void RemapBackButton()
        {
            backButton.onClick.RemoveAllListeners();
            if (isInPreview)
            {
                backButton.onClick.AddListener(() => { ExitPreview(); });
            }
            else
            {
                backButton.onClick.AddListener(() => { BackToMenu(); });
            }
        }

        private void OnThemeChanged(ThemeId newTheme)
        {
            Kilogger.Debug("GALLERY SCREEN CONTROLLER :: THEME CHANGED " + newTheme);
            // Preview is left first so the preview handlers are restored before the item list
            // changes.
            if (isInPreview)
            {
                ExitPreview();
            }
            List<Skin> skins = DataManager.Instance.Skins[newTheme];
            galleryWorld.Populate(skins);
            // Preselects the first skin of the new theme, so each theme's skin list must hold at
            // least one entry.
            galleryWorld.PreSelectSkin(skins[0]);
            galleryWorld.Show();
        }

        private void OnMove(Skin focusedSkin, float displayScale)
        {
            // Example: a display scale of 1.5 gives 0.999 for the name panel.
            namePanel.UpdateScale(displayScale * 0.666f);
        }

        private void OnHitBorders(bool rightLimit)
        {
        }

        /// <summary>
        /// The select button appears only for owned skins, and challenge rewards are looked up only
        /// for skins not owned. The main buy button is hidden for challenge rewards, and a skin
        /// still flagged new is queued in skinsToOld.
        /// </summary>
        private void OnChange(Skin focusedSkin)
        {
            bool skinOwned = focusedSkin.IsOwned;
            bool skinIsNew = focusedSkin.IsNew;
            namePanel.UpdateName(focusedSkin, !skinOwned ,skinIsNew);

            selectButton.gameObject.SetActive(skinOwned);

            bool obtainedByChallenge = false;
            string challengeName = string.Empty;
            if (!skinOwned)
            {
                //The skin not owned, we need to check what it is...
                obtainedByChallenge = IsSkinObtainedByChallenge(focusedSkin , out challengeName);
            }
            challengeButton.gameObject.SetActive(obtainedByChallenge);
            // Called even while the button is hidden, in which case the name is empty.
            challengeButton.SetChallenge(challengeName);

            HandleSecondaryBuyButton(focusedSkin, obtainedByChallenge);

            if (obtainedByChallenge)
            {
                buyButton.gameObject.SetActive(false);
            }
            else
            {
                buyButton.SetStatus(focusedSkin,showPrices);
            }

            if (skinIsNew)
            {
                skinsToOld.Add(focusedSkin);
            }
        }

        private void HandleSecondaryBuyButton(Skin focusedSkin , bool obtainedByChallenge)
        {
            // Clears earlier handlers first, because every branch below adds with +=.
            secondaryBuyButton.ClearEvents();
            // Owned, non-shiny, non-challenge skins show the store price when one is available.
            // Unowned skins that cost gold show a gold button, which is active and wired only if
            // the player can spend the amount. Example: an unowned 500 G skin shows "500 G" as
            // Gold or as Disabled.
            if (focusedSkin.IsOwned && !focusedSkin.IsShiny && !obtainedByChallenge)
            {
                string price = IAPManager.Instance.GetProductPrice(focusedSkin);
                if (!string.IsNullOrEmpty(price))
                {
                    secondaryBuyButton.Show(price, BuySecondaryButton.ButtonType.Classic);
                    secondaryBuyButton.OnButtonClicked += () => BuySkinIAP();
                }
                else
                {
                    secondaryBuyButton.Hide();
                }
            }
            else if (!focusedSkin.IsOwned && focusedSkin.goldValue > 0 && !obtainedByChallenge)
            {
                if (saveService.Save.CanSpend(focusedSkin.goldValue))
                {
                    secondaryBuyButton.Show(focusedSkin.goldValue.ToString() + " G", BuySecondaryButton.ButtonType.Gold);
                    secondaryBuyButton.OnButtonClicked += () => BuyWithGold();
                }
                else
                {
                    secondaryBuyButton.Show(focusedSkin.goldValue.ToString() + " G", BuySecondaryButton.ButtonType.Disabled);
                }

            }
            else
            {
                secondaryBuyButton.Hide();
            }
        }

        public FluffyPosition GetFluffyPosition()
        {
            return galleryWorld.GetSelectedPosition();
        }

        private void UpdateSkinStatuses()
        {
            galleryWorld.UpdateSkinStatuses();
            // Runs OnChange again so the buttons reflect ownership after a purchase.
            OnChange(galleryWorld.FocusedSkin);
        }

        private void UpdateCounters()
        {
            // Shows owned over total, for example "12/40".
            fluffiesCounter.text = saveService.Save.GetSkinCount() + "/" + DataManager.Instance.Skins.skins.Count;
            rainbowCount.text = saveService.Save.GetShinyCount().ToString();

            themesPanel.UpdateThemeCounts();
        }

        /// <summary>
        /// Returns the first challenge whose reward matches the skin by ==, together with that
        /// challenge's config name; otherwise false with an empty name.
        /// </summary>
        private bool IsSkinObtainedByChallenge(Skin skin, out string challengeName)
        {
            challengeName = string.Empty;
            ChallengeService challengeService = Services.GetService<ChallengeService>();

            foreach (Challenge c in challengeService.challenges)
            {
                if (c.RewardedSkin != null && c.RewardedSkin == skin)
                {
                    challengeName = c.Config.name;
                    return true;
                }
            }


            return false;
        }
        #endregion

    }
}
