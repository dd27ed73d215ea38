/*
 * Reads and writes a T as UTF-8 JSON text through Unity's JsonUtility, and reports the outcome
 * through a callback instead of throwing. Each method logs and swallows exceptions from its try
 * block. It then invokes its callback from a finally block, with a flag telling whether the
 * operation succeeded.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace quarefen.saver
{
    public class JsonFileSaver<T> : FileSaver<T> where T : new()
    {
        /// <summary>
        /// On failure the callback still receives an instance. It is the fresh new T() when reading
        /// or parsing threw, or null when parsing returned null.
        /// </summary>
        protected override void DoLoad(MonoBehaviour sceneObject, string filepath, Action<bool, T> callback)
        {

            Kilogger.Info("JSON LOADER :: LOADING FROM FILE : " + filepath);

            // New Instance
            T theInstance = new T();

            // Whether the read file was valid
            bool isValidFile = false;

            try
            {
                // Read FIle
                string jsonString = File.ReadAllText(filepath, Encoding.UTF8);

                // Generate JSON file
                theInstance = JsonUtility.FromJson<T>(jsonString);

                // Is it a valid file?
                if (theInstance == null)
                {
                    // A null parse result is turned into an exception so it takes the same failure
                    // path as a read error.
                    throw new System.NullReferenceException("Read file was empty");
                }

                isValidFile = true;
            }

            // Exceptions
            catch (Exception e)
            {
                Kilogger.Warn(e);
                Kilogger.Warn("LOADER :: AN EXCEPTION OCCURED DURING LOADING, SKIPPING");
            }
            finally
            {
                callback(isValidFile, theInstance);
            }

        }

        protected override void DoSave(MonoBehaviour sceneObject, T data, string filepath, Action<bool> callback)
        {
            Kilogger.Info("JSON LOADER :: LOADING FROM FILE : " + filepath);

            // Get JSON String
            string jsonData = JsonUtility.ToJson(data);

            // Whether the save was successful
            bool wasSaveSuccessful = false;

            // Serialization runs before this try, so only the file write is guarded and reported
            // through the callback.
            try
            {
                // Write to file
                File.WriteAllText(filepath, jsonData, Encoding.UTF8);

                wasSaveSuccessful = true;
            }
            // Don't worry about it if it fails.
            catch (Exception e)
            {
                Kilogger.Warn(e);
                Kilogger.Info("SAVER :: AN EXCEPTION OCCURED DURING SAVE, SKIPPING");
            }
            finally
            {
                callback(wasSaveSuccessful);
            }

        }
    }
}
