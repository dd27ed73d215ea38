/*
 * Runs the startup sequence as a state machine. Each step schedules SetState for the next one
 * after SPLASH_BREATH_TIME, in this order: InitData, InitRemoteSettings, LegalStep, InitAds,
 * InitFB, Authentication, LoadSave, InitIAP, Over. InitData and LoadSave advance only from inside
 * their load callbacks, and LegalStep only after a popup is dismissed. The remote fetch, ads,
 * Facebook, authentication and IAP steps start their work and move on without waiting for it. Over
 * saves global and game data, then hands control back through the callback given to StartProcess.
 */
using quarefen.core;
using UnityEngine;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.services;
using telvivik.fluffyfall.ads;
using telvivik.fluffyfall.social;
using telvivik.fluffyfall.services.save;
using System;
using quarefen.core.remote;
using telvivik.fluffyfall.iap;
using telvivik.fluffyfall.ui;
using telvivik.fluffyfall.remote;
using telvivik.fluffyfall.missions;

namespace telvivik.fluffyfall.splash
{
    public class SplashProcessNoCloud : StateMachine<SplashProcessState>
    {
        /// <summary>
        /// Delay passed to every DelayInvoke, including the one that separates StartProcess from
        /// the first state.
        /// </summary>
        private const float SPLASH_BREATH_TIME = 0.2f;
        /// <summary>
        /// At most one of the two popups is shown. LegalStep destroys the unused one, or both when
        /// neither is needed.
        /// </summary>
        [SerializeField]
        private ConsentPopup consentPopup;
        [SerializeField]
        private GDPRPopup gDPRPopup;
        private Action callback;

        private SaveService saveService;


        /// <summary>
        /// The callback and SaveService are stored before any state runs, because LegalStep,
        /// Authentication and Over read the saveService field.
        /// </summary>
        public void StartProcess(Action callback)
        {
            Kilogger.Info("START SPLASH PROCESS");

            this.callback = callback;

            saveService = Services.GetService<SaveService>();

            this.DelayInvoke(delegate { SetState(SplashProcessState.InitData); }, SPLASH_BREATH_TIME);
        }

        private void InitData_EnterState()
        {
            Kilogger.Info("SPLASH PROCESS :: INIT DATA");
            //CLIENT SIDE DATA MANAGEMENT HERE
            DataManager.Instance.Init();

            saveService = Services.GetService<SaveService>();
            // The next state is scheduled only inside this callback, so nothing after InitData
            // runs until the global data has loaded.
            saveService.LoadGlobal(delegate
            {
                GlobalData globalSave = saveService.Global;
                // When FTUE is set, the language comes from the device's system language, falling
                // back to English for any language not listed. Otherwise the language stored in
                // the global settings is reused.
                if (globalSave.content.FTUE)
                {
                    Settings.Language lang = Settings.Language.eng;
                    switch (Application.systemLanguage)
                    {
                        case SystemLanguage.English: lang = Settings.Language.eng; break;
                        case SystemLanguage.French: lang = Settings.Language.fre; break;
                        case SystemLanguage.German: lang = Settings.Language.ger; break;
                        case SystemLanguage.Indonesian: lang = Settings.Language.ind; break;
                        case SystemLanguage.Italian: lang = Settings.Language.ita; break;
                        case SystemLanguage.Japanese: lang = Settings.Language.jpn; break;
                        case SystemLanguage.Korean: lang = Settings.Language.kor; break;
                        case SystemLanguage.Portuguese: lang = Settings.Language.por_BR; break;
                        case SystemLanguage.Russian: lang = Settings.Language.rus; break;
                        case SystemLanguage.Spanish: lang = Settings.Language.spa; break;
                        case SystemLanguage.Thai: lang = Settings.Language.tha; break;
                        case SystemLanguage.Turkish: lang = Settings.Language.tur; break;
                        case SystemLanguage.ChineseSimplified: lang = Settings.Language.zho_CN; break;
                        case SystemLanguage.ChineseTraditional: lang = Settings.Language.zho_TW; break;
                        default:
                            lang = Settings.Language.eng;
                            break;
                    }

                    DataManager.Instance.Translation.SetLanguage(lang);
                }
                else
                {
                    DataManager.Instance.Translation.SetLanguage(globalSave.content.settings.language);
                }
                // InitRemoteSettings comes next because LegalStep's GDPR decision reads a remote
                // model.
                this.DelayInvoke(delegate { SetState(SplashProcessState.InitRemoteSettings); }, SPLASH_BREATH_TIME);
            });
        }

        /// <summary>
        /// Three cases. If the EULA is not accepted, the consent popup is shown. If the EULA is
        /// accepted but GDPR is not and the remote flag is on, the GDPR popup is shown. Otherwise
        /// both popups are destroyed and the step moves straight on. Example: a returning player
        /// with isEULAAccepted true, isGDPRAccepted false and activateGDPRPopup true sees only the
        /// GDPR popup.
        /// </summary>
        private void LegalStep_EnterState()
        {
            GlobalData globalSave = saveService.Global;
            GDPRRemoteData gdprRemoteData = RemoteModels.GetRemoteModel<GDPRRemoteData>();

            if (!globalSave.content.isEULAAccepted)
            {
                Destroy(gDPRPopup.gameObject);
                consentPopup.Show(delegate
                {
                    globalSave.content.isEULAAccepted = true;
                    // With the remote flag off, GDPR acceptance is recorded as false, so a later
                    // run with the flag on shows the GDPR popup.
                    globalSave.content.isGDPRAccepted = gdprRemoteData.activateGDPRPopup;
                    this.DelayInvoke(delegate { SetState(SplashProcessState.InitAds); }, SPLASH_BREATH_TIME);
                });
            }
            else if (!globalSave.content.isGDPRAccepted && gdprRemoteData.activateGDPRPopup)
            {
                Destroy(consentPopup.gameObject);
                gDPRPopup.Show(delegate
                {
                    globalSave.content.isGDPRAccepted = true;
                    this.DelayInvoke(delegate { SetState(SplashProcessState.InitAds); }, SPLASH_BREATH_TIME);
                });
            }
            else
            {
                Destroy(consentPopup.gameObject);
                Destroy(gDPRPopup.gameObject);
                this.DelayInvoke(delegate { SetState(SplashProcessState.InitAds); }, SPLASH_BREATH_TIME);
            }
        }

        private void InitRemoteSettings_EnterState()
        {
            // The fetch is started but not awaited, and LegalStep is scheduled after the usual
            // delay regardless.
            RemoteModels.FetchAll();
            this.DelayInvoke(delegate { SetState(SplashProcessState.LegalStep); }, SPLASH_BREATH_TIME);
        }

        private void InitAds_EnterState()
        {
            Kilogger.Info("SPLASH PROCESS :: INIT ADS");

            // Ads initialisation is not awaited: a failure is only logged, and the sequence still
            // moves on to InitFB.
            AdsManager.Instance.Initialize(delegate (bool success)
            {
                if (!success)
                {
                    Kilogger.Error("SPLASH PROCESS :: ADS INITIALIZATION FAILED");
                }
            });

            this.DelayInvoke(delegate { SetState(SplashProcessState.InitFB); }, SPLASH_BREATH_TIME);
        }

        private void InitFB_EnterState()
        {
            Kilogger.Info("SPLASH PROCESS :: INIT FB");

            FacebookManager.Instance.Init(delegate (bool success)
            {
                if (success)
                {
                    Kilogger.Info("SPLASH PROCESS :: FB INITIALIZATION COMPLETED");
                }
            });

            this.DelayInvoke(delegate { SetState(SplashProcessState.Authentication); }, SPLASH_BREATH_TIME);
        }

        private void Authentication_EnterState()
        {
            Kilogger.Info("SPLASH PROCESS :: AUTHENTICATION");

            // Sign-in is skipped after a failed attempt, because a failure sets
            // authenticationRefused and only a success clears it. The step moves to LoadSave
            // without waiting for the result.
            if (!saveService.Global.content.authenticationRefused)
            {
                DataManager.Instance.AuthenticateUser(
                delegate (bool success, DataManager.AuthError error, string msg)
                {
                    if (success)
                    {
                        Kilogger.Info("SPLASH PROCESS :: AUTHENTICATE SIMPLE PROCESS :: AUTHENTICATION SUCCESS");
                        saveService.Global.content.authenticationRefused = false;
                    }
                    else
                    {
                        Kilogger.Info("SPLASH PROCESS :: AUTHENTICATE SIMPLE PROCESS :: AUTHENTICATION FAILED : " + msg);
                        saveService.Global.content.authenticationRefused = true;
                    }
                });
            }

            this.DelayInvoke(delegate { SetState(SplashProcessState.LoadSave); }, SPLASH_BREATH_TIME);
        }

        /// <summary>
        /// Called directly when the user is already authenticated. Otherwise it is subscribed to
        /// OnUserSignedIn so it runs on a later sign-in.
        /// </summary>
        private void UpdateAchievementsFromStore()
        {
           MissionsAndAchievementsManager.Instance.UpdateAchivementsFromStore();
        }
        private void LoadSave_EnterState()
        {
            Kilogger.Info("SPLASHPROCESS :: LOADGAMENOCLOUD");
            SaveService saveService = Services.GetService<SaveService>();
            saveService.LoadSave(delegate (bool localSuccess)
            {
                if (localSuccess)
                {
                    Kilogger.Info("SPLASHPROCESS :: LOADGAMENOCLOUD :: LOADING LOCAL SUCCESS");

                    // Authentication may still be pending because the Authentication step did not
                    // wait for it. The subscription covers a sign-in that finishes later.
                    if (DataManager.Instance.IsUserAuthenticated)
                    {
                        UpdateAchievementsFromStore();
                    }
                    else
                    {
                        DataManager.Instance.OnUserSignedIn += UpdateAchievementsFromStore;
                    }
                }
                else
                {
                    Kilogger.Warn("SPLASHPROCESS :: LOADGAMENOCLOUD :: LOADING FAILED");
                    // A failed load on first launch (FTUE set) is only logged as info. On any
                    // other launch it is logged as an error and reported as an exception. Either
                    // way, the sequence continues to InitIAP.
                    if (saveService.Global.content.FTUE)
                    {
                        Kilogger.Info("SPLASHPROCESS :: LOADGAMENOCLOUD :: LOADING LOCAL FAILED BUT FTUE");
                    }
                    else
                    {
                        Kilogger.Error("SPLASHPROCESS :: NOT FIRST LAUNCH AND FAILED TO LOAD !!!!!!!!! FIX THIS SHIT NOW !!!!!!!! ");
                        Debug.LogException(new Exception("SPLASH PROCESS :: NOT FIRST LAUNCH AND FAILED TO LOAD !!! FIX THIS SHIT NOW !!!"));
                    }
                }
                this.DelayInvoke(delegate { SetState(SplashProcessState.InitIAP); }, SPLASH_BREATH_TIME);
            });
        }

        private void InitIAP_EnterState()
        {
            Kilogger.Info("SPLASH PROCESS :: INIT IAP");
            // IAP initialisation is not awaited, so Over is scheduled even if the done callback
            // has not fired yet.
            IAPManager.Instance.Init(delegate
            {
                Kilogger.Info("SPLASH PROCESS :: INIT IAP DONE");
            });
            this.DelayInvoke(delegate { SetState(SplashProcessState.Over); }, SPLASH_BREATH_TIME);
        }

        private void Over_EnterState()
        {
            MissionsAndAchievementsManager.Instance.Init();

            // Saving global data here persists the consent and authentication flags written to
            // Global in earlier steps.
            saveService.SaveGlobal(delegate
            {
                Kilogger.Info("SPLASHPROCESS :: OVER_ENTERSTATE :: GLOBAL SAVED");
            });
            // Game saves are unblocked just before the SaveGame call that ends the process.
            saveService.UnblockGameSaves();
            saveService.SaveGame(delegate (bool success)
            {
                Kilogger.Info("SPLASHPROCESS :: OVER_ENTERSTATE :: GAME SAVED " + success);
                // The caller's callback runs only once the game save reports back, whether success
                // is true or false.
                callback();
            }, true);
        }
    }
}
