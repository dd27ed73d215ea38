/*
 * Gives each type T one save file and one backup in Unity's persistent data folder, named from T's
 * full type name. Save rotates the current file into the backup slot before the subclass writes,
 * and Load falls back to the backup when the current file fails.
 */
using System;
using System.IO;
using UnityEngine;

namespace telvivik.fluffyfall.data
{
    public abstract class FileSaver<T> : Saver<T>
        where T : new()
    {
        private static string SAVE_EXT = ".ff";
        private static string OLD_EXT = ".ffo";
        

        protected FileSaver() : base(){
            
        }


        
        

        protected abstract void DoSave(MonoBehaviour sceneObject, T data, string filepath, Action<bool> callback);

        protected abstract void DoLoad(MonoBehaviour sceneObject, string filepath, Action<bool, T> callback);

        private string Filepath{
            get => Path.Combine(Application.persistentDataPath, typeof(T).FullName + SAVE_EXT);
        }

        private string OldFilePath{
            get => Path.Combine(Application.persistentDataPath, typeof(T).FullName + OLD_EXT);
        }

        public override void Save(MonoBehaviour sceneObject, T data, Action<bool> callback)
        {
            if(File.Exists(Filepath)){
                if(File.Exists(OldFilePath)){
                    // File.Move throws if the destination exists, so the older backup is removed
                    // first and only one previous save is kept.
                    File.Delete(OldFilePath);
                }
                File.Move(Filepath, OldFilePath);
            }
            DoSave(sceneObject, data, Filepath, callback);
        }

        public override void Load(MonoBehaviour sceneObject, Action<bool, T> callback){
            DoLoad(sceneObject, Filepath, (success, save) => {
                    if(success){
                        if(callback != null){
                            callback(success, save);
                        }
                    }else{
                        // The backup's outcome is final either way; a null callback becomes a
                        // no-op so DoLoad can always invoke it.
                        DoLoad(sceneObject, OldFilePath, callback ?? ((s, d) => { }));
                    }
            });

        }


    }
}
