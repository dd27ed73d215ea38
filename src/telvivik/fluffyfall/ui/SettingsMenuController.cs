/*
 * Drives the settings screen as a HideableUI. Start wires button listeners, setting-button change
 * events and the DataManager sign-in and sign-out events, then shows or hides the account buttons
 * according to the current authentication. DoShow opens the menu animation, clears the changed and
 * restored flags and loads button states from the global save. Each setting change edits the
 * in-memory global save and marks changed. DoHide then writes only what this visit touched before
 * closing the animation.
 */
using System.Collections;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.iap;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.missions;
using quarefen.core;
using quarefen.talvetia.commons;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using DG.Tweening;

namespace telvivik.fluffyfall.ui
{
    public class SettingsMenuController : HideableUI
    {
        [SerializeField]
        GlobalData defaultGlobalData;

        [SerializeField]
        Animator menuAnimator;

        [SerializeField]
        Button backButton;

        [SerializeField]
        VolumeButton fxButton;

        [SerializeField]
        VolumeButton musicButton;

        [SerializeField]
        NotificationsButton notificationButton;

        [SerializeField]
        ControlsButton controlsButton;

        [SerializeField]
        LanguageButton languageButton;

        [SerializeField]
        Button restorePurchasesButton;

        [SerializeField]
        Button gameCenterButton;

        [SerializeField]
        Button googlePlayGamesButton;

        [SerializeField]
        Button googlePlayGamesSignOutButton;

        [SerializeField]
        Button achievementsButton;

        // reset all
        [SerializeField]
        Button resetButton;

        [SerializeField]
        Button leaderboardButton;

        [SerializeField]
        Button creditsButton;

        [SerializeField]
        Button twitter;

        [SerializeField]
        Button facebook;

        [SerializeField]
        Button cyveTra;

        [Header("Tabs")]
        [SerializeField]
        GameObject settingsTab;
        [SerializeField]
        GameObject creditsTab;
        /// <summary>
        /// Gives the back button two levels: while credits are shown it returns to the settings tab
        /// instead of leaving the menu.
        /// </summary>
        bool isCreditShown;

        /// <summary>
        /// Set by any setting-button change; DoHide writes the global save only when this is true.
        /// </summary>
        bool changed;
        /// <summary>
        /// Set when a purchase restore starts; DoHide then saves the game as well.
        /// </summary>
        bool restored;

        SaveService saveService;

        /// <summary>
        /// Cleared on each external-link tap and set again by TimeoutExternalButton after 0.5 real
        /// seconds, so repeated taps in that window open only one link.
        /// </summary>
        bool canTriggerExternalApp = true;

        void Start()
        {
            saveService = Services.GetService<SaveService>();

            backButton.onClick.AddListener(() =>
            {
                if (isCreditShown)
                {
                    settingsTab.SetActive(true);
                    creditsTab.SetActive(false);
                    isCreditShown = false;
                }
                else
                {
                    ExitSettings();
                }
            });

            fxButton.OnStateChanged += FxButton_OnStateChanged;
            musicButton.OnStateChanged += MusicButton_OnStateChanged;
            controlsButton.OnStateChanged += ControlsButton_OnStateChanged;
            notificationButton.OnStateChanged += NotificationsButton_OnStateChanged;
            languageButton.OnStateChanged += LanguageButton_OnStateChanged;

            DataManager.Instance.OnUserSignedOut += OnUserSignedOut;
            DataManager.Instance.OnUserSignedIn += OnUserSignedIn;

            restorePurchasesButton.gameObject.SetActive(false);

            this.gameCenterButton.gameObject.SetActive(false);

            // The sign-in button shows only while unauthenticated, and the achievements,
            // leaderboard and sign-out buttons show only while authenticated. OnUserSignedIn and
            // OnUserSignedOut keep this split later on.
            this.googlePlayGamesButton.gameObject.SetActive(!DataManager.Instance.IsUserAuthenticated);

            achievementsButton.gameObject.SetActive(DataManager.Instance.IsUserAuthenticated);
            leaderboardButton.gameObject.SetActive(DataManager.Instance.IsUserAuthenticated);
            this.googlePlayGamesSignOutButton.gameObject.SetActive(DataManager.Instance.IsUserAuthenticated);

            googlePlayGamesSignOutButton.onClick.AddListener(() =>
            {
                DataManager.Instance.SignOutUser();
            });

            googlePlayGamesButton.onClick.AddListener(() =>
            {
                // The result callback is empty; the buttons change through the OnUserSignedIn
                // event rather than through this callback.
                DataManager.Instance.UserRequestedAuthentication(
                            (bool success, string msg) => {});
            });

            achievementsButton.onClick.AddListener(() =>
            {
                Social.ShowAchievementsUI();
            });

            leaderboardButton.onClick.AddListener(() =>
            {
                Social.ShowLeaderboardUI();
            });

            twitter.onClick.AddListener(() =>
            {
                // The flag is cleared before the link opens and the timeout coroutine restores it,
                // which debounces double taps.
                if (canTriggerExternalApp == true)
                {
                    canTriggerExternalApp = false;
                    StartCoroutine(TimeoutExternalButton());
                    Application.OpenURL("https://social.example/game-feed");
                }
            });


            facebook.onClick.AddListener(() =>
            {
                if (canTriggerExternalApp == true)
                {
                    canTriggerExternalApp = false;
                    StartCoroutine(TimeoutExternalButton());

                    Application.OpenURL("https://social.example/game-page");
                }
            });

            cyveTra.onClick.AddListener(() =>
            {
                if (canTriggerExternalApp == true)
                {
                    canTriggerExternalApp = false;
                    StartCoroutine(TimeoutExternalButton());

                    Application.OpenURL("https://social.example/publisher-page");
                }
            });


            creditsButton.onClick.AddListener(() =>
            {
                settingsTab.SetActive(false);
                creditsTab.SetActive(true);
                isCreditShown = true;

            });

            // Resetting goes through a confirmation dialog in OnResetDatas rather than acting at
            // once.
            resetButton.onClick.AddListener(() =>
                        {
                            OnResetDatas();
                        });
        }

        /// <summary>
        /// Hashed once and shared by all instances, so SetBool avoids string lookups.
        /// </summary>
        static int IS_IN = Animator.StringToHash("isIN");

        /// <summary>
        /// The flags are reset on every opening, so the saves in DoHide reflect only changes made
        /// during this visit.
        /// </summary>
        protected override void DoShow()
        {
            menuAnimator.SetBool(IS_IN, true);

            changed = false;
            restored = false;
            InitButtons();
        }

        /// <summary>
        /// Forces the settings tab so reopening never lands on credits, then copies each saved
        /// setting into its button. Only the achievements and leaderboard buttons are refreshed
        /// here; the sign-in and sign-out buttons rely on the events.
        /// </summary>
        void InitButtons()
        {
            settingsTab.SetActive(true);
            creditsTab.SetActive(false);

            var save = saveService.Global;
            fxButton.CurrentState = save.content.settings.FxLevel;
            notificationButton.CurrentState = save.content.settings.NotificationActivated;
            musicButton.CurrentState = save.content.settings.MusicLevel;
            controlsButton.CurrentState = save.content.settings.ControlType;
            languageButton.CurrentState = save.content.settings.language;

            achievementsButton.gameObject.SetActive(DataManager.Instance.IsUserAuthenticated);

            leaderboardButton.gameObject.SetActive(DataManager.Instance.IsUserAuthenticated);
        }

        /// <summary>
        /// UnblockGameSaves runs before the conditional SaveGame and ends the block set by
        /// BlockGameSaves when a restore started.
        /// </summary>
        protected override void DoHide()
        {
            saveService.UnblockGameSaves();

            if (restored == true)
            {
                // The trailing false is passed to SaveGame, while the reset flow passes true.
                saveService.SaveGame((bool success) => { Kilogger.Info("GAME SAVED ON SETTINGS EXIT " + success); }, false);
            }

            if (changed == true)
            {
                saveService.SaveGlobal(() => { Kilogger.Debug("GLOBAL SAVED ON SETTINGS EXIT"); });
            }

            menuAnimator.SetBool(IS_IN, false);
        }

        void OnUserSignedOut()
        {
            this.googlePlayGamesSignOutButton.gameObject.SetActive(false);
            achievementsButton.gameObject.SetActive(false);
            leaderboardButton.gameObject.SetActive(false);
            this.googlePlayGamesButton.gameObject.SetActive(true);
        }

        void OnUserSignedIn()
        {
            this.googlePlayGamesButton.gameObject.SetActive(false);
            achievementsButton.gameObject.SetActive(true);
            leaderboardButton.gameObject.SetActive(true);
            this.googlePlayGamesSignOutButton.gameObject.SetActive(true);
        }

        public void TriggerBackButton()
        {
            this.backButton.onClick.Invoke();
        }

        /// <summary>
        /// Blocks game saves and the back button while the loading popup shows. When the restore
        /// completes, it waits two more seconds before hiding the popup and allowing back again.
        /// Saves stay blocked until DoHide.
        /// </summary>
        void OnRestorePurchasesButton()
        {
            restored = true;
            saveService.BlockGameSaves();
            UIManager.Instance.canBackButton = false;
            UIManager.Instance.Popup.DisplayLoading(DataManager.Instance.Translation["RESTORING"]);
            IAPManager.Instance.RestorePurchases(
                   () =>
                   {
                       this.DelayInvoke(
                               () =>
                               {
                                   UIManager.Instance.Popup.HideLoading();
                                   UIManager.Instance.canBackButton = true;
                               }, 2f);
                   });
        }

        /// <summary>
        /// Unlike the other handlers, this writes nothing into the global save's settings; it only
        /// marks changed and applies the language through Translation.
        /// </summary>
        void LanguageButton_OnStateChanged(Settings.Language language)
        {
            changed = true;
            DataManager.Instance.Translation.SetLanguage(language);
        }

        void ControlsButton_OnStateChanged(Settings.Control controls)
        {
            changed = true;
            saveService.Global.content.settings.ControlType = controls;
        }

        /// <summary>
        /// The level is written to the save and applied to AudioManager immediately, so the new
        /// volume is heard before any save happens.
        /// </summary>
        void MusicButton_OnStateChanged(Settings.SoundLevel musicLevel)
        {
            changed = true;
            saveService.Global.content.settings.MusicLevel = musicLevel;
            AudioManager.Instance.SetMusicLevel(musicLevel);
        }

        void FxButton_OnStateChanged(Settings.SoundLevel fxLevel)
        {
            changed = true;
            saveService.Global.content.settings.FxLevel = fxLevel;
            AudioManager.Instance.SetFxLevel(fxLevel);
        }

        void NotificationsButton_OnStateChanged(Settings.Notifications newState)
        {
            changed = true;
            saveService.Global.content.settings.NotificationActivated = newState;
        }

        /// <summary>
        /// Hides and saves through DoHide directly, then hands control to the main menu.
        /// </summary>
        void ExitSettings()
        {
            DoHide();
            UIManager.Instance.ShowMainMenu();
        }

        /// <summary>
        /// The back button is disabled while the dialog is open and re-enabled for either answer.
        /// On confirm, both saves are reset and missions cleared. The game save and then the global
        /// save are written in sequence, and only after the global save completes does it show the
        /// main menu and load the FTUE. The success value of SaveGame is not checked.
        /// </summary>
        void OnResetDatas()
        {
            UIManager.Instance.canBackButton = false;
            UIManager.Instance.Popup.DisplayDialog(DataManager.Instance.Translation["RESET GAME"], DataManager.Instance.Translation["OK"], DataManager.Instance.Translation["CANCEL"], confirm =>
               {
                   UIManager.Instance.canBackButton = true;

                   if (confirm == true)
                   {
                       saveService.ResetGlobalSave();
                       saveService.ResetSave();
                       MissionsAndAchievementsManager.Instance.ClearMission();
                       saveService.SaveGame(b =>
                       {
                           saveService.SaveGlobal(() =>
                           {
                               UIManager.Instance.ShowMainMenu();
                               ApplicationManager.Instance.LoadFTUE();
                           });
                       }, true);
                   }
               });

        }

        private IEnumerator TimeoutExternalButton()
        {
            yield return new WaitForSecondsRealtime(.5f);

            canTriggerExternalApp = true;
        }

        /// <summary>
        /// Guarded because DataManager.Instance can be null when this object is destroyed; it only
        /// unsubscribes the two DataManager events.
        /// </summary>
        void OnDestroy()
        {
            if (DataManager.Instance != null)
            {
                DataManager.Instance.OnUserSignedOut -= OnUserSignedOut;
                DataManager.Instance.OnUserSignedIn -= OnUserSignedIn;
            }
        }
    }
}
