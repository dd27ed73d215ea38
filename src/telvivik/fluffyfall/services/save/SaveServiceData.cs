/*
 * Loads and writes the player's game state through two live objects: Global, kept by a binary file
 * saver, and Save, kept by an encrypted JSON saver. DoInit fills both from the defaults in
 * SaveServiceData and leaves game saves blocked until UnblockGameSaves is called. LoadSave tries
 * the save name for each entry in saveVersions, last entry first, and falls back to
 * MigrationService. Every unblocked SaveGame writes under the last entry, so the name written is
 * the first one tried. SaveServiceData is the settings asset holding the defaults and the version
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using telvivik.fluffyfall.data;
using quarefen.core;
using quarefen.saver;
using telvivik.fluffyfall.missions;
using System;
using System.Linq;

namespace telvivik.fluffyfall.services.save
{
    using telvivik.fluffyfall.services.save.v1_0_13;

    /// <summary>
    /// The using directive inside the namespace takes precedence over the outer ones, so Save here
    /// and in SaveServiceData is the v1_0_13 type, not the one in telvivik.fluffyfall.data.
    /// </summary>
    public class SaveService : Service<SaveServiceData>
    {
        private const string GLOBAL_SAVE_NAME = @"global_data";
        private const string SAVE_NAME = @"save_data";
        private bool blockSaves = false;

        private BinaryFileSaver<GlobalData.Content> globalSaver;
        private EncryptedJsonFileSaver<Save.Content> saver;
        public GlobalData Global { get; private set; }
        public Save Save { get; private set; }

        /// <summary>
        /// Pops one version name per attempt and recurses only from a failed load's callback.
        /// Example: with saveVersions A, B the stack yields B first, so it tries save_dataB and
        /// then save_dataA, then reports false once the stack is empty.
        /// </summary>
        private void LoadRecursive(Stack<string> versions, Action<bool> callback)
        {
            if (versions.Count == 0)
            {
                Kilogger.Warn("SAVE MANAGER :: LOAD OF ALL VERSIONS FAILED");
                callback(false);
                return;
            }

            var currentVersion = versions.Pop();
            Kilogger.Info("SAVE SERVICE :: LOAD OF VERSION " + currentVersion);

            var saveName = SAVE_NAME+ currentVersion;
            saver.Load(agent, saveName, (success, save) =>
            {

                if (success)
                {
                    // The loaded object replaces the content by reference; the defaults copied in
                    // DoInit are dropped.
                    Save.SetContent(save);
                    callback?.Invoke(true);
                }
                else
                {
                    LoadRecursive(versions, callback);
                }
            });
        }

        /// <summary>
        /// The fresh instances get their own lists from CopyContent, so changes made during play do
        /// not alter the list contents of the settings assets. With keepIAP false, the new
        /// instance's own content is never read.
        /// </summary>
        protected override void DoInit()
        {
            Global = ScriptableObject.CreateInstance<GlobalData>();
            Global.CopyContent(settings.defaultGlobalData, false);
            Save = ScriptableObject.CreateInstance<Save>();
            Save.CopyContent(settings.defaultSave, false);

            globalSaver = new BinaryFileSaver<GlobalData.Content>();
            saver = new EncryptedJsonFileSaver<Save.Content>();
            // Saves stay blocked after init, so SaveGame does nothing until UnblockGameSaves.
            blockSaves = true;
            
        }

        public event Action OnSaveLoaded;

        #region PUBLIC_FUNCTIONS

        #region GLOBAL SAVE MANAGEMENT
        public void LoadGlobal(Action callback)
        {  
            Kilogger.Info("SAVE SERVICE :: LOAD GLOBAL SAVE");
            // On success the loaded content becomes Global. On failure it loads through the saver
            // overload that takes no name.
            globalSaver.Load(agent, GLOBAL_SAVE_NAME, (success, data) =>
            {
                if (success)
                {
                    Kilogger.Info("SAVE SERVICE :: GLOBAL LOAD SUCCESS");
                    Global.content = data;
                    callback?.Invoke();
                }
                else
                {
                    Kilogger.Info("SAVE SERVICE :: LOAD OLD GLOBAL SAVE");
                    globalSaver.Load(agent,(oldSuccess, oldData) =>
                    {
                        Kilogger.Info("SAVE SERVICE :: GLOBAL OLD LOAD SUCCESS");
                        if (oldSuccess)
                        {
                            Global.content = oldData;
                        }
                        callback?.Invoke();
                    });
                    // The savers call back before Load returns, so SaveGlobal writes the content the
                    // fallback load read, or the defaults; the callback is left to the fallback load
                    // so it is invoked once.
                    Kilogger.Warn("DATAMANAGER :: LOADGLOBALDATA :: NO GLOBAL DATA FOUND, TAKING DEFAULT");
                    SaveGlobal(null);
                }
            });
        }

        public void SaveGlobal(Action callback)
        {
            Kilogger.Info("SAVE SERVICE :: SAVE GLOBAL DATA");
            globalSaver.Save(agent, GLOBAL_SAVE_NAME, Global.content, (success) =>
            {
                if (!success)
                {
                    Kilogger.Warn("DATAMANAGER :: SAVE GLOBALDATA :: FAILED TO SAVE GLOBAL DATA");
                }
                callback?.Invoke();
            });
        }

        /// <summary>
        /// Passes keepIAP true; for Save this is the branch that keeps skins bought through IAP.
        /// </summary>
        public void ResetGlobalSave()
        {
            Global.CopyContent(settings.defaultGlobalData, true);
        }

        #endregion
        #region SAVE MANAGEMENT
        public void LoadSave(Action<bool> callback)
        {
            Kilogger.Info("SAVE SERVICE :: LOADING LOCAL SAVE");

            // Pushing in list order makes the last listed version the first one popped.
            Stack<string> versions = new Stack<string>();
            foreach (var versionName in settings.saveVersions)
            {
                versions.Push(versionName);
            }

            LoadRecursive(versions, (success) =>
            {
                if (success)
                {
                    Kilogger.Info("SAVE SERVICE :: LOAD SUCCESS");
                    OnSaveLoaded?.Invoke();
                    callback?.Invoke(true);
                }
                else
                {
                    Kilogger.Info("SAVE SERVICE :: LOAD DID NOT WORK, TRYING MIGRATIONS");

                    // Reached only when no version name loaded. If migration fails, Save keeps the
                    // defaults from DoInit, yet OnSaveLoaded still fires and the callback receives
                    // false.
                    var migrationService = Services.GetService<MigrationService>();
                    migrationService.Migrate((migrationSuccess, migratedSave) =>
                    {
                        if (migrationSuccess)
                        {
                            Save.SetContent(migratedSave);
                        }
                        OnSaveLoaded?.Invoke();
                        callback?.Invoke(migrationSuccess);
                    });
                }
            });
        }

        public void BlockGameSaves()
        {
            Kilogger.Info(@"SAVE SERVICES :: BLOCK GAME SAVES");
            blockSaves = true;
        }

        public void UnblockGameSaves()
        {
            Kilogger.Info(@"SAVE SERVICES :: UNBLOCK GAME SAVES");
            blockSaves = false;
        }

        /// <summary>
        /// While saves are blocked it returns at once without calling the callback.
        /// </summary>
        public void SaveGame(Action<bool> callback, bool reportAchivements= true)
        {
            Kilogger.Info(@"SAVE SERVICES :: SAVE GAME ");
            if (blockSaves)
            {
                Kilogger.Info(@"SAVE SERVICES :: GAME SAVE CANCELED UNTIL UNBLOCKED");
                return;
            }

            try
            {
                // Raises the stored version counter before each write.
                Save.UpdateContentVersion();
                // Last() throws on an empty saveVersions list; the catch below turns that into
                // callback(false).
                var saveName = SAVE_NAME + settings.saveVersions.Last();
                saver.Save(agent, saveName, Save.GetContent(), (localSuccess) =>
                {
                    if (!localSuccess)
                    {
                        Kilogger.Warn("DATAMANAGER :: LOCAL SAVE FAILED");
                    }
                    // Achievements are reported whether or not the local write succeeded.
                    if (reportAchivements)
                    {
                        MissionsAndAchievementsManager.Instance.ReportAchievements();
                    }
                    callback?.Invoke(localSuccess);
                });
            }
            catch (Exception e)
            {
                Kilogger.Warn(e);
                Kilogger.Warn("DATAMANAGER :: LOCAL SAVE FAILED");
                callback?.Invoke(false);
            }
        }

        public void ResetSave()
        {
            // Keeps skins bought through IAP; every other field comes from the default save.
            Save.CopyContent(settings.defaultSave, true);
        }

        #endregion

        #endregion

    }

    /// <summary>
    /// saveVersions lists save name suffixes; the last entry is the one written and the first one
    /// read.
    /// </summary>
    [CreateAssetMenu(menuName = "Services/Save Service data")]
    public class SaveServiceData : ServiceSettings
    {
        public GlobalData defaultGlobalData;
        public Save defaultSave;
        public List<string> saveVersions;
    }
}
