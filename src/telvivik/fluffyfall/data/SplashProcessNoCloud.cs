/*
 * Drives game startup as a chain of states. StartProcess keeps the finish callback and enters
 * InitData. Each state's work sits in a method named after it, ending in _EnterState, and picks
 * the next state with SetState. The order is InitData, InitAds, InitFB, Authentication, LoadSave,
 * InitIAP, Over. Data loading, EULA consent, save loading and IAP wait for their callbacks before
 * moving on. Ads, Facebook and authentication only start their work and continue at once. Over
 * invokes the stored callback.
 */
using quarefen.statemachine;
using System;
using UnityEngine;
using telvivik.fluffyfall.save;
using telvivik.fluffyfall.iap;
using telvivik.fluffyfall.missions;
using telvivik.fluffyfall.ads;
using telvivik.fluffyfall.social;
using telvivik.fluffyfall.ui;

namespace telvivik.fluffyfall.data
{
    public class SplashProcessNoCloud : StateMachine<SplashProcessState>
    {
        #region private serialized variables

        /// <summary>
        /// Shown only while the EULA is unaccepted, otherwise destroyed during InitData.
        /// </summary>
        [SerializeField]
        private ConsentPopup consentPopup;

        #endregion
        #region private variables

        /// <summary>
        /// Set by StartProcess and invoked when Over is entered.
        /// </summary>
        private Action callback;

        #endregion
        #region public methods

        public SplashProcessNoCloud()
        { }

        public void StartProcess(Action callback)
        {
            Kilogger.Debug("START SPLASH PROCESS");

            this.callback = callback;
            SetState(SplashProcessState.InitData);
        }

        #endregion
        #region private methods

        private void InitData_EnterState()
        {
            Kilogger.Debug("SPLASH PROCESS :: INIT DATA");

            DataManager.Instance.Init(() =>
                {
                    // On first launch the language comes from the device. For example, Portuguese
                    // maps to por_BR and any unlisted language, such as Dutch, falls back to eng.
                    // Later launches use the saved setting.
                    if (DataManager.Instance.Global.content.FTUE)
                    {
                        Settings.Language systemLanguage = Settings.Language.eng;
                        switch(Application.systemLanguage)
                        {
                            case SystemLanguage.French: systemLanguage = Settings.Language.fre; break;
                            case SystemLanguage.German: systemLanguage = Settings.Language.ger; break;
                            case SystemLanguage.Indonesian: systemLanguage = Settings.Language.ind; break;
                            case SystemLanguage.Italian: systemLanguage = Settings.Language.ita;break;
                            case SystemLanguage.Japanese: systemLanguage = Settings.Language.jpn; break;
                            case SystemLanguage.Korean: systemLanguage = Settings.Language.kor; break;
                            case SystemLanguage.Portuguese: systemLanguage = Settings.Language.por_BR; break;
                            case SystemLanguage.Russian: systemLanguage = Settings.Language.rus; break;
                            case SystemLanguage.Spanish: systemLanguage = Settings.Language.spa; break;
                            case SystemLanguage.Thai: systemLanguage = Settings.Language.tha; break;
                            case SystemLanguage.Turkish: systemLanguage = Settings.Language.tur; break;
                            case SystemLanguage.ChineseSimplified: systemLanguage = Settings.Language.zho_CN; break;
                            case SystemLanguage.ChineseTraditional: systemLanguage = Settings.Language.zho_TW; break;
                            default: systemLanguage = Settings.Language.eng; break;

                        }

                        DataManager.Instance.Translation.SetLanguage(systemLanguage);
                    }
                    else
                        DataManager.Instance.Translation.SetLanguage(DataManager.Instance.Global.content.settings.language);

                    if (!DataManager.Instance.Global.content.isEULAAccepted)
                    {
                        consentPopup.Show(() =>
                            {
                                // The flag is changed in memory here and written by a later
                                // SaveGlobalData call.
                                DataManager.Instance.Global.content.isEULAAccepted = true;
                                SetState(SplashProcessState.InitAds);
                            });
                    }
                    else
                    {
                        GameObject.Destroy(consentPopup.gameObject);
                        SetState(SplashProcessState.InitAds);
                    }
                });
        }

        private void InitAds_EnterState()
        {
            Kilogger.Debug("SPLASH PROCESS :: INIT ADS");

            // Not awaited: a failure is only logged, and the next line moves on before the result
            // arrives.
            AdsManager.Instance.Initialize(success =>
                {
                    if (!success)
                        Kilogger.Error("SPLASH PROCESS :: ADS INITIALIZATION FAILED");
                });

            SetState(SplashProcessState.InitFB);
        }

        private void InitFB_EnterState()
        {
            Kilogger.Debug("SPLASH PROCESS :: INIT FB");

            // Not awaited either. Authentication starts while Facebook may still be initialising.
            FacebookManager.Instance.Init(success =>
            {
                if (success)
                    Kilogger.Debug("SPLASH PROCESS :: FB INITIALIZATION COMPLETED");
            });

            SetState(SplashProcessState.Authentication);
        }

        private void InitIAP_EnterState()
        {
            Kilogger.Debug("SPLASH PROCESS :: INIT IAP");

            IAPManager.Instance.Init(() =>
                {
                    SetState(SplashProcessState.Over);
                });
        }
       
        private void Authentication_EnterState()
        {
            Kilogger.Debug("SPLASH PROCESS :: AUTHENTICATION");

            // Once a sign-in has failed, this flag skips the request on every later launch. Only a
            // success inside this callback clears it, and that callback is never reached while the
            // flag is set.
            if(!DataManager.Instance.Global.content.authenticationRefused)
            {
                DataManager.Instance.AuthenticateUser((success, msg) =>
                    {
                        if(success)
                        {
                            Kilogger.Debug("SPLASH PROCESS :: AUTHENTICATE SIMPLE PROCESS :: AUTHENTICATION SUCCESS");
                            DataManager.Instance.Global.content.authenticationRefused = false;
                        }
                        else
                        {
                            Kilogger.Debug($"SPLASH PROCESS :: AUTHENTICATE SIMPLE PROCESS :: AUTHENTICATION FAILED : {msg}");
                            // A timeout from ApplicationUser also lands here and is stored as a
                            // refusal.
                            DataManager.Instance.Global.content.authenticationRefused = true;
                        }

                        DataManager.Instance.SaveGlobalData(() => { });
                    });
            }

            // Runs without waiting, so the sign-in result and its save may arrive after the save
            // has loaded.
            SetState(SplashProcessState.LoadSave);
        }
        
        private void LoadSave_EnterState()
        {
            Kilogger.Debug("SPLASHPROCESS :: LOADGAMENOCLOUD");

            DataManager.Instance.LoadLocalSave((localSuccess, localSave) =>
                {
                    if (localSuccess)
                    {
                        Kilogger.Debug("SPLASHPROCESS :: LOADGAMENOCLOUD :: LOADING LOCAL SUCCESS");

                        KeepSave(localSave);
                    }
                    else
                    {
                        Kilogger.Warn("SPLASHPROCESS :: LOADGAMENOCLOUD :: LOADING FAILED");

                        // Both branches continue to IAP without calling SetSave, so DataManager
                        // keeps whatever save it already holds.
                        if (DataManager.Instance.Global.content.FTUE)
                        {
                            Kilogger.Debug("SPLASHPROCESS :: LOADGAMENOCLOUD :: LOADING LOCAL FAILED BUT FTUE");

                            SetState(SplashProcessState.InitIAP);
                        }
                        else
                        {
                            Kilogger.Debug("SPLASHPROCESS :: LOADGAMENOCLOUD :: NOT FIRST LAUNCH AND SAVE, CREATING NEW ONE");

                            SetState(SplashProcessState.InitIAP);
                        }
                    }
                });
        }
        
        /// <summary>
        /// Hands the loaded save to DataManager before IAP starts, so purchases initialise with it
        /// in place.
        /// </summary>
        private void KeepSave(Save.Content save)
        {
            DataManager.Instance.SetSave(save);

            SetState(SplashProcessState.InitIAP);
        }
        
        private void Over_EnterState()
        {
            // Runs after any save has been set and IAP has reported ready.
            MissionsAndAchievementsManager.Instance.Init();

            // Persists global flags changed during startup, such as EULA acceptance. The callback
            // below does not wait for this save to finish.
            DataManager.Instance.SaveGlobalData(() =>
                {
                    Kilogger.Debug("SPLASHPROCESS :: OVER_ENTERSTATE :: GLOBAL SAVED");
                });

           callback();
        }

        #endregion
    }
}
