/*
 * Adapts the PublishingSDK as an AdsAgency and also serves as its listener, turning SDK callbacks
 * into per-location availability flags, reward results and base-class notifications. Init creates
 * one static SDK object. SDKReady then starts a polling loop, after a 5 second delay, that asks
 * about every AdsVideoEnum location, and ReceivedAdAvailableStatus stores each answer.
 * ShowRewardedAd parks the caller's callback. AdWillDisplay clears shouldReward, AdReward sets it,
 * and AdWasClosed hands it to the callback, while AdWillNotDisplay and OnError hand over false.
 * Losing connectivity stops polling and clears every flag; reconnecting restarts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PublishingSDK;
using quarefen.core;
using quarefen.tools.networking;
using quarefen.services.analytics;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.analytics;
using telvivik.fluffyfall.services.save;

namespace telvivik.fluffyfall.ads
{
    public class IxtarexAds : AdsAgency, IPublishingListener
    {
        /// <summary>
        /// The host component, used only to start and stop coroutines and checked before stopping
        /// them.
        /// </summary>
        private MonoBehaviour behavior;
        private Coroutine adAvailaibilityCheckerCoroutine;
        private Coroutine adAvailabilityStarterCoroutine;
        private Action<bool> callbackAction;
        /// <summary>
        /// Set by AdReward while an ad is showing and read when the ad closes, so it decides what
        /// the pending callback receives.
        /// </summary>
        private bool shouldReward;
        private bool isTesting;
        private MoreGamesStatus moreGamesStatus;
        /// <summary>
        /// Reset to false on each more-games status change and set true by
        /// OnMoreGamesStatusEventFired; if it is still false after 10 seconds, the status is sent
        /// again.
        /// </summary>
        private bool lastMoreGamesUpdateFired = false;
        private Coroutine moreGamesUpdateCoroutine = null;
        /// <summary>
        /// Static, so every instance shares one SDK object, and a second InitializeSDK sees it and
        /// does not create another.
        /// </summary>
        public static PublishingSDK.PublishingSDK sdk = null;
        /// <summary>
        /// The constructor adds one entry per AdsVideoEnum value, so indexing by any enum value
        /// never misses; a flag turns true only when the SDK reports AVAILABLE.
        /// </summary>
        private Dictionary<AdsVideoEnum, bool> availabilityList;
        private Action<bool> sdkInitCallback;
		/// <summary>
		/// True only between AdWillDisplay and the close or not-display callback, so Escape reaches
		/// the SDK only while an ad is on screen.
		/// </summary>
		private bool canBackButton;

        public IxtarexAds(MonoBehaviour parent, bool isTesting)
        {
            behavior = parent;
            this.isTesting = isTesting;
            availabilityList = new Dictionary<AdsVideoEnum, bool>();
            
            foreach (AdsVideoEnum videoLocation in Enum.GetValues(typeof(AdsVideoEnum)))
            {
                availabilityList.Add(videoLocation, false);
            }
        }

        /// <summary>
        /// Keeps the callback until SDKReady calls it with true, unless InitializeSDK calls it at
        /// once with false.
        /// </summary>
        override public void Init(Action<bool> initCallback)
        {
            sdkInitCallback = initCallback;
            InitializeSDK();
        }       

        override public void Update()
        {
            if (sdk != null)
            {
                sdk.Update();
            }
            // Unity delivers the Android back button as Escape, so this forwards a back press to
            // the ad being shown.
            if (Input.GetKeyUp(KeyCode.Escape) && canBackButton)
            {
                sdk.OnBackPressed();
            }
        }

        private void InitializeSDK()
        {           
            // Because the SDK object is shared, a repeat Init reports false even though the SDK
            // may already be ready.
            if (sdk != null)
            {
                Kilogger.Debug("Sdk object already created");
                if (sdkInitCallback != null)
                {
                    sdkInitCallback.Invoke(false);
                }
                return;
            }

            string applicationKey = "YOUR_APPLICATION_KEY";
            GameLanguage gameLanguages = GetGameLanguage();

            // Passing this as the listener makes the SDK call the methods in SDK_RELATED,
            // beginning with SDKReady.
            sdk = PublishingSDK.PublishingSDK.CreateInstance(applicationKey, Application.version, gameLanguages, isTesting, this);
        }

        override public bool IsAvailable(AdsVideoEnum videoLocation)
        {
            // An ad counts as available only when the location's flag is set and the device is
            // online at that moment.
            return availabilityList[videoLocation] && InternetConnectivityChecker.Instance.IsConnectedToInternet;
        }

        override public void ShowRewardedAd(Action<bool> callback, AdsVideoEnum videoType)
        {
            if (InternetConnectivityChecker.Instance.IsConnectedToInternet && availabilityList[videoType])
            {
                // A new request replaces any callback still pending. The enum name is sent as the
                // location, and the SDK sends it back in its callbacks, where ParseEnum turns it
                // into the enum again.
                this.callbackAction = callback;
                sdk.ShowIncentivizedAd(videoType.ToString());
            }
            else
            {
                // When the ad is unavailable, the caller gets false at once and the SDK is not
                // contacted.
                if (callback != null)
                {
                    callback.Invoke(false);
                }
            }
        }

        #region SDK_RELATED

        public void AdReward(string location)
        {
            Kilogger.Debug(String.Format("AdReward location:{0}", location));
            shouldReward = true;
        }

        /// <summary>
        /// The flag is cleared and a new check is requested so the location can refill without
        /// waiting for the next poll. The finally block runs even for an unknown location, so the
        /// callback always receives a result. For example, AdWillDisplay sets shouldReward to
        /// false, AdReward sets it to true, and AdWasClosed then calls back with true; closing
        /// without AdReward calls back with false.
        /// </summary>
        public void AdWasClosed(string location, PublishingSDK.AdType adType)
        {
            Kilogger.Debug(String.Format("AdWasClosed location:{0} adType:{1}", location, adType));
            try
            {
                AdsVideoEnum parsedLocation = ParseEnum<AdsVideoEnum>(location);
                availabilityList[parsedLocation] = false;
                sdk.CheckIncentivizedAdAvailable(parsedLocation.ToString());
            }
            catch (ArgumentException)
            {
                Kilogger.Warn("IXTAREX ADS :: THE LOCATION " + location + " WAS NOT FOUND IN LOCATIONS ENUM");
            }
            finally
            {
                InvokeCallback(shouldReward);
				canBackButton = false;
                AdClosing();
            }
        }
        
        /// <summary>
        /// Resetting shouldReward here prevents a reward from an earlier ad from carrying over into
        /// this one.
        /// </summary>
        public void AdWillDisplay(string location, PublishingSDK.AdType adType)
        {
            Kilogger.Debug(String.Format("AdWillDisplay location:{0} adType:{1}", location, adType));
            try
            {
                AdsVideoEnum parsedLocation = ParseEnum<AdsVideoEnum>(location);
                availabilityList[parsedLocation] = false;
            }
            catch (ArgumentException)
            {
                Kilogger.Warn("IXTAREX ADS :: THE LOCATION " + location + " WAS NOT FOUND IN LOCATIONS ENUM");
            }
            finally
            {
                shouldReward = false;
				canBackButton = true;
                AdDisplaying();
            }
        }

        /// <summary>
        /// The pending caller gets false and the back button is released whether or not the
        /// location parses.
        /// </summary>
        public void AdWillNotDisplay(string location, PublishingSDK.AdNotDisplayReason reason, PublishingSDK.AdType adType)
        {
            Kilogger.Debug(String.Format("AdWillNotDisplay location:{0} reason:{1} adType:{2}", location, reason, adType));
            try
            {
                AdsVideoEnum parsedLocation = ParseEnum<AdsVideoEnum>(location);
                availabilityList[parsedLocation] = false;
            }
            catch (ArgumentException)
            {
                Kilogger.Warn("IXTAREX ADS :: THE LOCATION " + location + " WAS NOT FOUND IN LOCATIONS ENUM");
            }
            finally
            {
                shouldReward = false;
                InvokeCallback(false);
				canBackButton = false;
                AdWillNotDisplay();
            }
        }

        /// <summary>
        /// This only resolves the pending callback with false; the availability flags and
        /// canBackButton are left unchanged.
        /// </summary>
        public void OnError(PublishingSDK.SDKErrorCode errorCode, string errorMessage)
        {
            Kilogger.Debug(String.Format("OnError errorCode:{0} errorMessage:{1}", errorCode, errorMessage));
            shouldReward = false;
            InvokeCallback(false);
        }

        /// <summary>
        /// Cleared before the call, so each caller gets one result and a new request made from the
        /// callback keeps its own.
        /// </summary>
        private void InvokeCallback(bool rewarded)
        {
            Action<bool> callback = callbackAction;
            callbackAction = null;
            if (callback != null)
            {
                callback.Invoke(rewarded);
            }
        }

        /// <summary>
        /// Any status other than AVAILABLE clears the flag, so an uncertain answer reads as
        /// unavailable.
        /// </summary>
        public void ReceivedAdAvailableStatus(string location, PublishingSDK.AdAvailableStatus status)
        {
            Kilogger.Debug(String.Format("ReceivedAdAvailableStatus location:{0} status:{1}", location, status));
            try
            {
                AdsVideoEnum parsedLocation = ParseEnum<AdsVideoEnum>(location);
                if (status == PublishingSDK.AdAvailableStatus.AVAILABLE)
                {
                    availabilityList[parsedLocation] = true;                    
                }
                else
                {
                    availabilityList[parsedLocation] = false;
                }
            }
            catch (ArgumentException)
            {
                Kilogger.Warn("IXTAREX ADS :: THE LOCATION " + location + " WAS NOT FOUND IN LOCATIONS ENUM");
            }
        }

        /// <summary>
        /// The order here matters: polling is started, the init callback receives true and is then
        /// dropped so it cannot fire again, and connectivity and language changes are hooked before
        /// the current language is sent.
        /// </summary>
        public void SDKReady()
        {
            Kilogger.Debug("IXTAREX ADS :: SDK READY");
            adAvailabilityStarterCoroutine = behavior.StartCoroutine(AskAdAvailabilityCoroutineStarter());
            if (sdkInitCallback != null)
            {
                sdkInitCallback.Invoke(true);
            }
            Services.GetService<AnalyticsService>().SendEvent(new IxtarexSdkEvent(){success = true});
            sdkInitCallback = null;

            // MANAGE INTERNET DESACTIVATION IN GAME
            InternetConnectivityChecker.Instance.OnConnectionStatusChanged += (bool connected) => {
                if (connected)
                {
                    adAvailabilityStarterCoroutine = behavior.StartCoroutine(AskAdAvailabilityCoroutineStarter());
                }
                else
                {
                    StopAdAvailabilityCoroutine();
                }                
            };
            DataManager.Instance.Translation.OnLanguageChanged += () => {
                if (sdk != null) {
                    sdk.SetGameLanguage(GetGameLanguage());
                }
            };
            if (sdk != null)
            {
                sdk.SetGameLanguage(GetGameLanguage());
            }
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so a time scale of 0 holds back the first poll.
        /// </summary>
        private IEnumerator AskAdAvailabilityCoroutineStarter()
        {
            yield return new WaitForSeconds(5f);
            adAvailaibilityCheckerCoroutine = behavior.StartCoroutine(AskAdAvailability());
        }

        /// <summary>
        /// Unity's bool test skips stopping coroutines on a destroyed host, but the flags are
        /// cleared in either case, so IsAvailable turns false at once.
        /// </summary>
        private void StopAdAvailabilityCoroutine()
        {
            if (behavior)
            {
                if(adAvailaibilityCheckerCoroutine != null)
                {
                    behavior.StopCoroutine(adAvailaibilityCheckerCoroutine);
                }
                if(adAvailabilityStarterCoroutine != null)
                {
                    behavior.StopCoroutine(adAvailabilityStarterCoroutine);
                }
            }

            foreach (AdsVideoEnum videoLocation in Enum.GetValues(typeof(AdsVideoEnum)))
            {
                availabilityList[videoLocation] = false;
            }
        }

        /// <summary>
        /// Loops until stopped, asking about every location once per pass. WaitForSecondsRealtime
        /// makes the interval ignore the time scale.
        /// </summary>
        private IEnumerator AskAdAvailability()
        {
            while (true)
            {
                foreach (AdsVideoEnum videoLocation in Enum.GetValues(typeof(AdsVideoEnum)))
                {
                    sdk.CheckIncentivizedAdAvailable(videoLocation.ToString());
                }

                yield return new WaitForSecondsRealtime(timeoutInSec);
            }
        }
        #endregion

        public static T ParseEnum<T>(string value)
        {
            // Matching ignores case; an unknown name throws ArgumentException, which every SDK
            // callback above catches and logs.
            return (T)Enum.Parse(typeof(T), value, true);
        }

        public void BannerWillExpand()
        {
            
        }

        public void BannerWasMinimized()
        {
            
        }

        public override void Pause()
        {
            if (sdk != null)
            {
                sdk.Pause();
            }
        }

        public override void Resume()
        {            
            if (sdk != null)
            {
                sdk.Resume();
            }
        }

        public override void Quit()
        {            
            if (sdk != null)
            {   
                sdk.Close();
            }
        }

        /// <summary>
        /// The restore flag chooses between PurchaseAction.RESTORE and NEW_PURCHASE; nothing is
        /// sent before the SDK exists.
        /// </summary>
        public override void IAPdone(string id, float price, bool isARestore, string isoCurrency)
        {          
            if (sdk != null)
            {
                if (isARestore)
                {
                    sdk.SendPurchaseEvent(id, PurchaseAction.RESTORE, price, isoCurrency);
                }else{
                    sdk.SendPurchaseEvent(id, PurchaseAction.NEW_PURCHASE, price, isoCurrency);
                }
            }
        }

        /// <summary>
        /// The SDK status is cast by numeric value to the base enum, and any running 10 second
        /// check is replaced by a new one.
        /// </summary>
        public void MoreFreeGamesStatusChanged(MoreFreeGamesStatus status)
        {
            lastMoreGamesUpdateFired = false;
            moreGamesStatus = (MoreGamesStatus)status;
            MoreGamesStatusChanged((MoreGamesStatus)status);
            if (moreGamesUpdateCoroutine != null)
            {
                behavior.StopCoroutine(moreGamesUpdateCoroutine);
                moreGamesUpdateCoroutine = null;
            }
            moreGamesUpdateCoroutine = behavior.StartCoroutine(UpdateMoreGamesStatusCoroutine());
        }

        protected override void OnMoreGamesStatusEventFired()
        {
            lastMoreGamesUpdateFired = true;
        }

        /// <summary>
        /// If no event was fired within 10 scaled seconds, the same status is sent again through
        /// MoreFreeGamesStatusChanged, which restarts this timer, so it repeats every 10 seconds
        /// until one fires.
        /// </summary>
        IEnumerator UpdateMoreGamesStatusCoroutine()
        {
            yield return new WaitForSeconds(10f);
            if (!lastMoreGamesUpdateFired)
            {
                MoreFreeGamesStatusChanged((MoreFreeGamesStatus)moreGamesStatus);
            }            
        }

        public override void ShowMoreGames()
        {
            if(sdk != null)
            {
                sdk.ShowMoreFreeGames();
            }
        }

        /// <summary>
        /// Maps the saved language setting to the SDK's enum; por_BR maps to PORTUGUESE, and any
        /// value not listed falls back to ENGLISH.
        /// </summary>
        private GameLanguage GetGameLanguage(){
            var language = GameLanguage.ENGLISH;
            SaveService saveService = Services.GetService<SaveService>();
            switch (saveService.Global.content.settings.language) {
                case Settings.Language.eng:
                    language = GameLanguage.ENGLISH;
                    break;

                case Settings.Language.fre:
                    language = GameLanguage.FRENCH;
                    break;

                case Settings.Language.ger:
                    language = GameLanguage.GERMAN;
                    break;

                case Settings.Language.ind:
                    language = GameLanguage.INDONESIAN;
                    break;

                case Settings.Language.ita:
                    language = GameLanguage.ITALIAN;
                    break;

                case Settings.Language.jpn:
                    language = GameLanguage.JAPANESE;
                    break;

                case Settings.Language.kor:
                    language = GameLanguage.KOREAN;
                    break;

                case Settings.Language.por_BR:
                    language = GameLanguage.PORTUGUESE;
                    break;

                case Settings.Language.rus:
                    language = GameLanguage.RUSSIAN;
                    break;

                case Settings.Language.spa:
                    language = GameLanguage.SPANISH;
                    break;

                case Settings.Language.tha:
                    language = GameLanguage.THAI;
                    break;

                case Settings.Language.tur:
                    language = GameLanguage.TURKISH;
                    break;
                    
                case Settings.Language.zho_CN:
                    language = GameLanguage.CHINESE_SIMPLIFIED;
                    break;

                case Settings.Language.zho_TW:
                    language = GameLanguage.CHINESE_TRADITIONAL;
                    break;
            }
            return language;
        }
    }

}
