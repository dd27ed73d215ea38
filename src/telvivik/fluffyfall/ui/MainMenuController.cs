using quarefen.core;
using quarefen.core.remote;
using quarefen.talvetia.commons;
using telvivik.fluffyfall.ads;
using telvivik.fluffyfall.remote;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;
using telvivik.fluffyfall.world;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.ui
{
    public class MainMenuController : HideableUI
    {

        private static int MENU_IN = Animator.StringToHash("isIN");


        [SerializeField] private Button playButton;
        [SerializeField] private Button galleryButton;
        [SerializeField] private Button settingsButton;
        [SerializeField] private GatchaButton gatchaButton;
        [SerializeField] private RewardCalendarButton calendarButton;
        [SerializeField] private GameObject newFluffyInGatcha;
        [SerializeField] private Animator mainMenuAnimator;
        [SerializeField] private Animator firstScreenAnimator;
        [SerializeField] private Button ClassicMoreGamesButton;
        [SerializeField] private GameObject ClassicMoreGamesTicker;
        [SerializeField] private Button IphoneXMoreGamesButton;
        [SerializeField] private GameObject IphoneXMoreGamesTicker;
        [SerializeField] private MainMenuWorld world;

        private void IsIphoneX(out bool isIphoneX) {
#if UNITY_IOS || UNITY_STANDALONE_OSX
			isIphoneX = UnityEngine.iOS.Device.generation == UnityEngine.iOS.DeviceGeneration.iPhoneX 
            || UnityEngine.iOS.Device.generation == UnityEngine.iOS.DeviceGeneration.iPhoneXR 
            || UnityEngine.iOS.Device.generation == UnityEngine.iOS.DeviceGeneration.iPhoneXS 
            || UnityEngine.iOS.Device.generation == UnityEngine.iOS.DeviceGeneration.iPhoneXSMax 
            || UnityEngine.iOS.Device.generation == UnityEngine.iOS.DeviceGeneration.iPhoneUnknown;
#else
            isIphoneX = false;
#endif
        }

        public MainMenuWorld World => world;

        public void Init(Skin skin)
        {
            World.Init(skin);
        }

        void Start()
        {
            if (playButton)
            {
                playButton.onClick.AddListener(() =>
                {
                    LaunchGame();
                });
            }

            if (settingsButton)
            {
                settingsButton.onClick.AddListener(() =>
                {
                    ShowSettings();
                });
            }

            if (galleryButton)
            {
                galleryButton.onClick.AddListener(() =>
                {
                    GalleryAction();
                });
            }

            if (gatchaButton)
            {
                gatchaButton.Button.onClick.AddListener(() =>
                {
                    GatchaAction();
                });
            }

            if (calendarButton)
            {
                calendarButton.Button.onClick.AddListener(() =>
                {
                    CalendarAction();
                });
            }

            if(ClassicMoreGamesButton && IphoneXMoreGamesButton)
            {
                IphoneXMoreGamesButton.gameObject.SetActive(false);
                ClassicMoreGamesButton.gameObject.SetActive(false);
                ClassicMoreGamesButton.onClick.AddListener(() =>
                {
                    AdsManager.Instance.TriggerMoreGamesScreen();
                });
                IphoneXMoreGamesButton.onClick.AddListener(() =>
                {
                    AdsManager.Instance.TriggerMoreGamesScreen();
                });
				
				bool _isIphonewX = false;
				IsIphoneX(out _isIphonewX);
				if(_isIphonewX)
				{
					AdsManager.Instance.OnMoreGameStatusChanged += HandleMoreGamesStatusChangedIphoneX;
					UpdateMoreGamesButtonStatusIphoneX();
				}
				else
				{
					AdsManager.Instance.OnMoreGameStatusChanged += HandleMoreGamesStatusChangedClassic;
					UpdateMoreGamesButtonStatusClassic();
				}   
            }
        }

        void OnDestroy()
        {
            if (AdsManager.Instance)
            {
                AdsManager.Instance.OnMoreGameStatusChanged -= HandleMoreGamesStatusChangedClassic;
                AdsManager.Instance.OnMoreGameStatusChanged -= HandleMoreGamesStatusChangedIphoneX;
            }
        }


        void LaunchGame()
        {
            ApplicationManager.Instance.StartGame();
        }

        void GalleryAction()
        {
            UIManager.Instance.OpenGalleryFromMenu();
        }

        void ShowSettings()
        {
            UIManager.Instance.ShowSettingsUI();
        }

        void GatchaAction()
        {
            ApplicationManager.Instance.OpenGatcha();
        }

        void CalendarAction()
        {
            UIManager.Instance.MainMenu.Hide();
            UIManager.Instance.CalendarController.Show();
        }

        protected override void DoShow()
        {
            if (mainMenuAnimator)
            {
                Kilogger.Debug("DISPLAY MAIN MENU");
                gatchaButton.Button.interactable = true;
                gatchaButton.Show();
                calendarButton.Show();

                mainMenuAnimator.SetBool(MENU_IN, true);
                firstScreenAnimator.SetBool(MENU_IN, true);

                SaveService service = Services.GetService<SaveService>();
                newFluffyInGatcha.gameObject.SetActive(service.Save.HasNewFluffies);
            }
        }

        protected override void DoHide()
        {
            if (mainMenuAnimator)
            {
                mainMenuAnimator.SetBool(MENU_IN, false);
                firstScreenAnimator.SetBool(MENU_IN, false);
            }
        }

        void UpdateMoreGamesButtonStatusClassic()
        {
            AdsAgency.MoreGamesStatus status = AdsManager.Instance.GetMoreGamesStatus();
            HandleMoreGamesStatusChangedClassic(status);
        }

        void HandleMoreGamesStatusChangedClassic(AdsAgency.MoreGamesStatus status)
        {
            if(status == AdsAgency.MoreGamesStatus.NOT_AVAILABLE)
            {
                ClassicMoreGamesButton.gameObject.SetActive(false);
                ClassicMoreGamesTicker.SetActive(false);
            }
            else if(status == AdsAgency.MoreGamesStatus.AVAILABLE)
            {
                ClassicMoreGamesButton.gameObject.SetActive(true);
                ClassicMoreGamesTicker.SetActive(false);
            }
            else if(status == AdsAgency.MoreGamesStatus.AVAILABLE_WITH_NEW_GAMES)
            {
                ClassicMoreGamesButton.gameObject.SetActive(true);
                ClassicMoreGamesTicker.SetActive(true);
            }
        }

        void UpdateMoreGamesButtonStatusIphoneX()
        {
            AdsAgency.MoreGamesStatus status = AdsManager.Instance.GetMoreGamesStatus();
            HandleMoreGamesStatusChangedIphoneX(status);
        }

        void HandleMoreGamesStatusChangedIphoneX(AdsAgency.MoreGamesStatus status)
        {
            if(status == AdsAgency.MoreGamesStatus.NOT_AVAILABLE)
            {
                IphoneXMoreGamesButton.gameObject.SetActive(false);
                IphoneXMoreGamesTicker.SetActive(false);
            }
            else if(status == AdsAgency.MoreGamesStatus.AVAILABLE)
            {
                IphoneXMoreGamesButton.gameObject.SetActive(true);
                IphoneXMoreGamesTicker.SetActive(false);
            }
            else if(status == AdsAgency.MoreGamesStatus.AVAILABLE_WITH_NEW_GAMES)
            {
                IphoneXMoreGamesButton.gameObject.SetActive(true);
                IphoneXMoreGamesTicker.SetActive(true);
            }
        }

    }
}
