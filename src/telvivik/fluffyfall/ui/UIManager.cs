/*
 * Switches the game's screens through a state machine keyed by UIState and gives other scripts one
 * shared access point to each screen controller. The public Show and Open methods call SetState.
 * The private methods named after a state with _EnterState, _Update or _ExitState hold that
 * state's work, and nothing in this class calls them directly. The screen properties find their
 * controller in the scene the first time they are read. Several state handlers use the backing
 * fields directly, so the Initialize methods must run before those states are entered.
 */
using UnityEngine;
using quarefen.core;
using telvivik.fluffyfall.reward;
using System;
using telvivik.fluffyfall.calendar;
using quarefen.talvetia.commons;

namespace telvivik.fluffyfall.ui
{
	public class UIManager : StateMachine<UIState>
	{
		[SerializeField]
		private UICamera uiCamera;
		public UICamera UICamera => this.uiCamera;

		private BestScoreOverlayController bestScoreOverlay;
		/// <summary>
		/// Each screen property follows this pattern. It searches the scene only while the cached
		/// field is null or refers to a destroyed object, and it returns null, searching again next
		/// time, if no controller is found.
		/// </summary>
		public BestScoreOverlayController BestScore {
			get
			{
				if( this.bestScoreOverlay == null )
				{
					this.bestScoreOverlay = UnityEngine.Object.FindObjectOfType<BestScoreOverlayController>();
				}
				return this.bestScoreOverlay;
			}
		}

		private WinRewardScreenController winRewardScreenController;
		public WinRewardScreenController WinReward {
			get
			{
				if( this.winRewardScreenController == null )
				{
					this.winRewardScreenController = UnityEngine.Object.FindObjectOfType<WinRewardScreenController>();
				}
				return this.winRewardScreenController;
			}
		}

		private LuckySpinScreenController luckySpinScreenController;
		public LuckySpinScreenController LuckySpin {
			get
			{
				if( this.luckySpinScreenController == null )
				{
					this.luckySpinScreenController = UnityEngine.Object.FindObjectOfType<LuckySpinScreenController>();
				}
				return this.luckySpinScreenController;
			}
		}

        private SettingsMenuController settingsMenuController;
		public SettingsMenuController SettingsMenu {
			get
			{
				if( this.settingsMenuController == null )
				{
					this.settingsMenuController = UnityEngine.Object.FindObjectOfType<SettingsMenuController>();
				}
				return this.settingsMenuController;
			}
		}

        private PopupController popupController;
		public PopupController Popup {
			get
			{
				if( this.popupController == null )
				{
					this.popupController = UnityEngine.Object.FindObjectOfType<PopupController>();
				}
				return this.popupController;
			}
		}

        private TurnaroundScreenController turnaroundScreenController;
		public TurnaroundScreenController TurnaroundScreen {
			get
			{
				if( this.turnaroundScreenController == null )
				{
					this.turnaroundScreenController = UnityEngine.Object.FindObjectOfType<TurnaroundScreenController>();
				}
				return this.turnaroundScreenController;
			}
		}

		private MainMenuController mainMenuController;
		public MainMenuController MainMenu {
			get
			{
				if( this.mainMenuController == null )
				{
					this.mainMenuController = UnityEngine.Object.FindObjectOfType<MainMenuController>();
				}
				return this.mainMenuController;
			}
		}

		private GameMenuController gameMenuController;
		public GameMenuController GameUI {
			get
			{
				if( this.gameMenuController == null )
				{
					this.gameMenuController = UnityEngine.Object.FindObjectOfType<GameMenuController>();
				}
				return this.gameMenuController;
			}
		}

		private EndMenuController endMenuController;
		public EndMenuController EndMenu {
			get
			{
				if( this.endMenuController == null )
				{
					this.endMenuController = UnityEngine.Object.FindObjectOfType<EndMenuController>();
				}
				return this.endMenuController;
			}
		}

		private GalleryScreenController galleryScreenController;

		public GalleryScreenController Gallery {
			get
			{
				if( this.galleryScreenController == null )
				{
					this.galleryScreenController = UnityEngine.Object.FindObjectOfType<GalleryScreenController>();
				}
				return this.galleryScreenController;
			}
		}


		private RateMeUI rateMeController;
		public RateMeUI RateMe {
			get
			{
				if( this.rateMeController == null )
				{
					this.rateMeController = UnityEngine.Object.FindObjectOfType<RateMeUI>();
				}
				return this.rateMeController;
			}
		}

        private RewardCalendarManager calendarController;
		public RewardCalendarManager CalendarController
		{
			get
			{
				if( this.calendarController == null )
				{
					this.calendarController = UnityEngine.Object.FindObjectOfType<RewardCalendarManager>();
				}
				return this.calendarController;
			}
		}

        private RainbowPopupManager rainbowDayPopup;

        public RainbowPopupManager RainbowDayPopup
        {
            get
            {
                if (this.rainbowDayPopup == null)
                {
                    this.rainbowDayPopup = UnityEngine.Object.FindObjectOfType<RainbowPopupManager>();
                }
                return this.rainbowDayPopup;
            }
        }

		private static UIManager instance;
		/// <summary>
		/// Unity's bool conversion treats a destroyed manager as missing, so the getter searches
		/// again and only warns when nothing is found.
		/// </summary>
		public static UIManager Instance {
			get {
				if (!instance)
				{
					instance = UnityEngine.Object.FindObjectOfType<UIManager>();
					if (!instance)
					{
						Kilogger.Warn("There is no UIManager but one script is trying to access it");
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// If this getter already stored this component before Awake, instance equals this and
		/// nothing is destroyed. Only a second manager loses its whole GameObject.
		/// </summary>
		private void Awake()
		{
			if (UIManager.instance != null)
			{
				if (UIManager.instance != this)
				{
					UnityEngine.Object.Destroy(base.gameObject);
				}
			}
			else
			{
				UIManager.instance = this;
			}
		}

		/// <summary>
		/// Set while the quit dialog is open, so repeated Escape presses cannot stack more dialogs.
		/// It is cleared only on cancel.
		/// </summary>
		private bool quitPopup;

		/// <summary>
		/// Fills the popup cache eagerly rather than waiting for the lazy Popup getter.
		/// </summary>
		public void InitializeUtilsUIS()
		{
			this.popupController = UnityEngine.Object.FindObjectOfType<PopupController>();
		}

		/// <summary>
		/// Fills the fields that InGame_EnterState, EndGame_EnterState and EndGame_ExitState read
		/// directly, and hides both screens. It throws if either controller is absent.
		/// </summary>
		public void InitializeGameUI()
		{
			this.gameMenuController = UnityEngine.Object.FindObjectOfType<GameMenuController>();
			this.gameMenuController.Hide();
			this.endMenuController = UnityEngine.Object.FindObjectOfType<EndMenuController>();
			this.endMenuController.Hide();
		}

		/// <summary>
		/// Needs SaveService registered, because the main menu is initialised with the saved skin.
		/// The settings field set here is the one Settings_EnterState and Settings_Update read
		/// directly.
		/// </summary>
		public void InitializeMenuUI()
		{
			this.mainMenuController = UnityEngine.Object.FindObjectOfType<MainMenuController>();
			var saveService = Services.GetService<services.save.SaveService>();
			this.mainMenuController.Init( saveService.Save.Skin );
			this.galleryScreenController = UnityEngine.Object.FindObjectOfType<GalleryScreenController>();
			this.galleryScreenController.Init();
			this.turnaroundScreenController = UnityEngine.Object.FindObjectOfType<TurnaroundScreenController>();
			this.settingsMenuController = UnityEngine.Object.FindObjectOfType<SettingsMenuController>();
		}

		//=====2=======2
		//Main Menu
		//=====2=======2

		[HideInInspector]
		public bool canBackButton = true;

		public void ShowMainMenu()
		{
			this.SetState (UIState.MainMenu);
		}

		/// <summary>
		/// Shows the world with the saved skin before enabling the camera, which then moves to that
		/// world's camera position over 0.6.
		/// </summary>
		private void MainMenu_EnterState()
		{
			var saveService = Services.GetService<services.save.SaveService>();
			this.MainMenu.World.Show( saveService.Save.Skin, 1f );
			this.MainMenu.Show();
			this.UICamera.Enable();
			this.UICamera.MoveToPosition (this.MainMenu.World.CameraPosition, 0.6f);
            RainbowDayPopup.DisplayRainbowPopup(false);
		}

		/// <summary>
		/// Escape opens the quit dialog only when no dialog is open and back handling is allowed.
		/// Confirming quits the application, and cancelling re-arms the key.
		/// </summary>
		private void MainMenu_Update()
		{
			if (Input.GetKeyUp (KeyCode.Escape) && !this.quitPopup && this.canBackButton)
			{
				this.quitPopup = true;
				this.Popup.DisplayDialog (data.DataManager.Instance.Translation["QUIT GAME"], data.DataManager.Instance.Translation["OK"], data.DataManager.Instance.Translation["CANCEL"], (bool quit) => 
					{
						if( quit )
						{
							UnityEngine.Application.Quit();
						}
						else
						{
							this.quitPopup = false;
						}
					});
			}
		}

		/// <summary>
		/// The null check avoids touching a menu that was never found or has been destroyed.
		/// </summary>
		private void MainMenu_ExitState()
		{
			if (this.mainMenuController)
			{
				this.mainMenuController.Hide();
			}
		}

		/// <summary>
		/// The gallery opens around the given skin, and the camera uses SetPosition rather than the
		/// MoveToPosition used when opening from the menu. Reading the Gallery property first fills
		/// galleryScreenController, which the last line reads directly.
		/// </summary>
		public void OpenGallery( skins.Skin focusOnSkin )
		{
			this.SetState (UIState.Gallery);
			this.Gallery.PreSelectSkin( focusOnSkin );
			this.Gallery.Show();
			this.Gallery.GalleryWorld.ShowFocused();
			this.UICamera.SetPosition (this.galleryScreenController.GalleryCamPos, 1f);
		}

		/// <summary>
		/// The focused gallery view is shown only after the character has moved from the menu world
		/// to the gallery slot. The move also passes whether the saved skin is new.
		/// </summary>
		public void OpenGalleryFromMenu()
		{
			var saveService = Services.GetService<services.save.SaveService>();
			this.SetState (UIState.Gallery);
			this.Gallery.PreSelectSkin( saveService.Save.Skin );
			this.Gallery.Show();
			this.MainMenu.World.MoveFluffyToGallery (this.galleryScreenController.GetFluffyPosition (), 0.5f, saveService.Save.Skin.IsNew, () =>
				{
					this.Gallery.GalleryWorld.ShowFocused();
				});
			this.UICamera.MoveToPosition (this.galleryScreenController.GalleryCamPos, 0.6f);
		}

		//=====3=======3
		// GALLERY
		//=====3=======3

		private void Gallery_EnterState()
		{

		}

		/// <summary>
		/// Escape passes back handling to the gallery screen rather than changing state here.
		/// </summary>
		private void Gallery_Update()
		{
			if (Input.GetKeyUp (KeyCode.Escape) && this.canBackButton)
			{
				this.galleryScreenController.OnNativeBackButton ();
			}
		}

		private void Gallery_ExitState()
		{
			if (this.galleryScreenController != null)
			{
				this.galleryScreenController.Hide();
			}
		}

		//=====4=======4
		//Gatcha
		//=====4=======4

		public void ShowGatchaUI()
		{
			this.SetState (UIState.Gatcha);
		}

		/// <summary>
		/// Disables and resets the UI camera; Gatcha_ExitState enables it again.
		/// </summary>
		private void Gatcha_EnterState()
		{
			this.UICamera.Disable();
			this.UICamera.ResetPosition();
		}

		private void Gatcha_ExitState()
		{
			this.UICamera.Enable();
		}

		//=====5=======5
		//InGame
		//=====5=======5

		public void ShowGameUI()
		{
			this.SetState (UIState.InGame);
		}

		/// <summary>
		/// Keeps the device screen awake during play, and InGame_ExitState restores the system
		/// setting. This needs InitializeGameUI to have set gameMenuController.
		/// </summary>
		private void InGame_EnterState()
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			this.UICamera.Disable();
			this.UICamera.ResetPosition();
			this.gameMenuController.Show ();
		}

		private void InGame_ExitState()
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}

		public void ShowEndGameUI()
		{
			this.SetState (UIState.EndGame);
		}

		/// <summary>
		/// Tweens the water back to the normal colors over 0.2, since a challenge slide-in may have
		/// applied the challenge pair.
		/// </summary>
		private void EndGame_EnterState()
		{
			this.endMenuController.Show ();
			this.gameMenuController.WaterEffect.ChangeColorToNormal();
			this.gameMenuController.ShowEndScore ();
		}

		/// <summary>
		/// Escape here leaves through ApplicationManager's main-menu load rather than through
		/// SetState.
		/// </summary>
		private void EndGame_Update()
		{
			if (Input.GetKeyUp (KeyCode.Escape) && this.canBackButton)
			{
				ApplicationManager.Instance.LoadMainMenu();
			}
		}

		/// <summary>
		/// Re-enables the UI camera that InGame_EnterState disabled, and resets canBackButton to
		/// true whatever it was set to during the end screen.
		/// </summary>
		private void EndGame_ExitState()
		{
			this.UICamera.Enable();
			this.canBackButton = true;
			if (this.endMenuController)
			{
				this.endMenuController.Hide();
			}
			if (this.gameMenuController)
			{
				this.gameMenuController.HideBestScore();
			}
		}

		//=====6=======6
		//Settings
		//=====6=======6

		public void ShowSettingsUI()
		{
			this.SetState (UIState.Settings);
		}

		/// <summary>
		/// Reads the field directly, so InitializeMenuUI or an earlier SettingsMenu read must have
		/// found the controller.
		/// </summary>
		private void Settings_EnterState()
		{
			this.settingsMenuController.Show();
		}

		/// <summary>
		/// Escape is passed to the settings menu's own back handling.
		/// </summary>
		private void Settings_Update()
		{
			if (Input.GetKeyUp (KeyCode.Escape) && this.canBackButton)
			{
				this.settingsMenuController.TriggerBackButton();
			}
		}

		private void Settings_ExitState()
		{
			this.settingsMenuController.Hide();
		}
	}
}
