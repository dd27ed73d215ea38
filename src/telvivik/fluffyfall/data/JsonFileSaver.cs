/*
 * Saves T as plain UTF-8 JSON through Unity's JsonUtility and loads it back, under FileSaver's
 * path and backup handling. Both methods log any caught exception and report the outcome once
 * through the callback in a finally block.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace telvivik.fluffyfall.data
{
    public class JsonFileSaver<T> : FileSaver<T> where T : new()
    {
        public JsonFileSaver() :base(){

        }

        protected override void DoLoad(MonoBehaviour sceneObject, string filepath, Action<bool, T> callback)
        {
            Debug.Log("JSON LOADER :: LOADING FROM FILE : " + filepath);
            T result = new T();
            bool success = false;
            try
            {
                string json = File.ReadAllText(filepath, Encoding.UTF8);
                result = JsonUtility.FromJson<T>(json);

                // A null parse result is replaced by a fresh T before throwing, so the callback
                // gets false with a usable default object rather than null.
                if(result == null){
                    result = new T();
                    throw new NullReferenceException("Read file was empty");
                }
                success = true;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Debug.LogWarning("LOADER :: PREVIOUS EXCEPTION WAS CATCHED");
            }
            finally
            {
                callback(success, result);
            }


        }

        protected override void DoSave(MonoBehaviour sceneObject, T data, string filepath, Action<bool> callback)
        {

            Debug.Log("JSON LOADER :: LOADING FROM FILE : " + filepath);
            string json = JsonUtility.ToJson(data);

            bool success = false;

            try
            {
                // Overwrites any existing file at filepath; serialization runs before the try, so
                // an error there skips the callback.
                File.WriteAllText(filepath, json, Encoding.UTF8);
                success = true;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Debug.LogWarning("SAVER :: PREVIOUS EXCEPTION WAS CATCHED");
            }
            finally
            {
                callback(success);
            }
        }
    }
}
