/*
 * Routes ad requests from game code to an ordered list of ad agencies and relays each agency's
 * events outward as this component's own events. Start creates the only agency, an IxtarexAds, and
 * hooks application pause and quit to it. Initialize, IsAdAvailable and ShowRewardedAd all depend
 * on that list and on AdsAvailability, so they need Start to have run first. Update forwards every
 * frame to each agency. A rewarded-ad request shows a loading popup, which AdDisplayed,
 * AdWillNotDisplay or the no-agency branch later hides.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using telvivik.fluffyfall.analytics;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.game;

namespace telvivik.fluffyfall.ads
{
    public class AdsManager : MonoBehaviour
    {
        [SerializeField]
        private List<float> timeOuts;
        /// <summary>
        /// Order matters: for availability and showing, the first agency that reports availability
        /// wins, while lifecycle, purchase and more-games calls go to every agency.
        /// </summary>
        private List<AdsAgency> priorities;
        /// <summary>
        /// Holds the last status relayed from an agency and is returned by GetMoreGamesStatus; it
        /// keeps the enum's default value until the first event arrives.
        /// </summary>
        private AdsAgency.MoreGamesStatus currentStatus;

        public event Action OnAdDisplayed;
        public event Action OnAdClosed;
        public event Action<AdsAgency.MoreGamesStatus> OnMoreGameStatusChanged;

        private static AdsManager instance;
        public static AdsManager Instance
        {
            get
            {
                // Unity's overloaded bool test also treats a destroyed component as missing, so a
                // stale reference triggers a new scene search.
                if (!instance)
                {
                    instance = FindObjectOfType<AdsManager>();
                    if (!instance)
                    {
                        Kilogger.Warn("There is no AdsManager but one script is trying to access it");
                    }                    
                }

                return instance;
            }
        }

        /// <summary>
        /// The first AdsManager to wake becomes the instance; any later one destroys its whole
        /// GameObject. A component the Instance getter already found before its own Awake matches
        /// instance == this and is kept.
        /// </summary>
        void Awake()
        {
            if (instance != null)
            {
                if (instance != this)
                {
                    Destroy(gameObject);
                    return;
                }
            }
            else
            {
                instance = this;
            }
        }

        public AdsAvailability AdsAvailability { 
            set;
            get;
        }

        void Start()
        {
            // These are created in Start, not Awake, so the counters and the agency list exist
            // only after Start.
            AdsAvailability = new AdsAvailability();
            priorities = new List<AdsAgency>();

            // The second argument turns testing mode off for the SDK.
            IxtarexAds ixtarexAds = new IxtarexAds(this, false);
            ixtarexAds.OnAdClosed += AdClosed;
            ixtarexAds.OnAdDisplayed += AdDisplayed;
            ixtarexAds.OnAdWillNotDisplay += AdWillNotDisplay;
            ixtarexAds.OnMoreGamesStatusChanged += MoreGamesStatusChanged;
            priorities.Add(ixtarexAds);

            ApplicationCloseHandler.Instance.OnPause += (bool pause) => {
                if (pause) {
                    Pause();
                } else {
                    Resume();
                }
            };
            
            ApplicationCloseHandler.Instance.OnQuit += () => {
                Quit();
            };
        }

        /// <summary>
        /// Every agency receives the same callback. The Ixtarex agency calls it with false at once
        /// if the shared SDK object already exists, or with true later from SDKReady.
        /// </summary>
        public void Initialize(Action<bool> initCallback)
        {
            foreach (var agency in priorities)
            {
                agency.Init(initCallback);
            }
        }

        /// <summary>
        /// Records one hit in availabilityOk on the first available agency, or one miss in
        /// availabilityKo when none is available.
        /// </summary>
        public bool IsAdAvailable(AdsVideoEnum videoLocation)
        {
            foreach (var agency in priorities)
            {
                if (agency.IsAvailable(videoLocation))
                {
                    AdsAvailability.availabilityOk++;
                    return true;
                }
            }

            AdsAvailability.availabilityKo++;
            return false;
        }

        public void ShowRewardedAd(Action<bool> onCompleted, AdsVideoEnum videoType)
        {
            Kilogger.Debug("SHOW REWARDED AD");
			
			// The popup appears before any agency is tried, so every path below must end in
			// something that hides it.
			ui.UIManager.Instance.Popup.DisplayLoading(DataManager.Instance.Translation.GetTranslation("AD DISPLAY SOON"));

            bool adEnabled = false;
            foreach (var agency in priorities)
            {
                if (agency.IsAvailable(videoType))
                {
                    adEnabled = true;
                    // The break ensures only the first available agency is asked to show, so the
                    // caller's callback goes to a single agency.
                    agency.ShowRewardedAd(onCompleted, videoType);
                    break;
                }
            }

            // When no agency is available, the loading popup is hidden and the caller still gets
            // exactly one callback, with false.
            if (!adEnabled)
            {
                ui.UIManager.Instance.Popup.HideLoading();
                if (onCompleted != null)
                {
                    onCompleted.Invoke(false);
                }
            }
        }

        public void Pause()
        {          
            foreach (var agency in priorities)
            {
                agency.Pause();
            }
        }

        public void Resume()
        {            
            foreach (var agency in priorities)
            {
                agency.Resume();
            }
        }

        public void Quit()
        {
            foreach (var agency in priorities)
            {
                agency.Quit();
            }
        }

        public void IAPdone(string id, float price, bool isARestore, string isoCurency)
        {
            foreach (var agency in priorities)
            {
                agency.IAPdone(id, price, isARestore, isoCurency);
            }
        }

        private void AdDisplayed()
        {
			ui.UIManager.Instance.Popup.HideLoading();
            if (OnAdDisplayed != null)
            {
                OnAdDisplayed.Invoke();
            }            
        }

        /// <summary>
        /// Once an ad closes, the screen is forced back to portrait and autorotation is limited to
        /// portrait.
        /// </summary>
        private void AdClosed()
        {
            if (OnAdClosed != null)
            {
                OnAdClosed.Invoke();
            }

            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.Portrait;
        }

        private void AdWillNotDisplay()
        {
			ui.UIManager.Instance.Popup.HideLoading();
        }

        void Update()
        {
            foreach (var agency in priorities)
            {
                agency.Update();
            }
        }

        /// <summary>
        /// This is public because agencies report through it; it stores the status for
        /// GetMoreGamesStatus and then rebroadcasts it.
        /// </summary>
        public void MoreGamesStatusChanged(AdsAgency.MoreGamesStatus status)
        {
            currentStatus = status;
            if (OnMoreGameStatusChanged != null)
            {
                OnMoreGameStatusChanged.Invoke(currentStatus);
            }
        }

        /// <summary>
        /// Unlike ShowRewardedAd, this asks every agency to show its more-games screen, not only
        /// the first.
        /// </summary>
        public void TriggerMoreGamesScreen()
        {
            foreach (var agency in priorities)
            {
                agency.ShowMoreGames();
            }
        }

        public AdsAgency.MoreGamesStatus GetMoreGamesStatus()
        {
            return currentStatus;
        }
    }
}
