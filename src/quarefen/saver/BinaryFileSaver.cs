/*
 * Loads and saves a T as a binary file with BinaryFormatter, overriding the load and save hooks of
 * FileSaver. Each operation logs the path, catches and logs any exception, and reports through the
 * callback from a finally block, so the caller hears back whether it worked or failed.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace quarefen.saver {
	/// <summary>
	///   <para>The BinaryFileSaver is a special object that
	///     saves or loads any object provided by the instanciation.
	///     We use Binary formatter that generates a binary file.
	///   </para>
	/// </summary>
	public class BinaryFileSaver<T> : FileSaver<T> where T : new () {

		public BinaryFileSaver () : base () {

		}

		protected override void DoLoad (MonoBehaviour sceneObject, string filepath, Action<bool, T> callback) {
			Debug.Log ("BINARY LOADER :: LOADING FROM FILE : " + filepath);
			// Starts as a fresh T so a failed open or deserialize still hands the callback an
			// instance; if deserialization returns null, the callback gets null with false.
			T dataToLoad = new T ();
		        bool success = false;
		        try {
				using (FileStream file = File.OpenRead(filepath)) {
					BinaryFormatter bf = new BinaryFormatter();
					dataToLoad = (T)bf.Deserialize(file);
				}
				if(dataToLoad == null) {
					throw new Exception("Filesave was empty");
				}
				success = true;
		        } catch (Exception e) {
				Debug.LogException (e);
				Debug.Log ("BINARY LOADER :: PREVIOUS EXCEPTION WAS CATCHED");
			} finally {
				callback(success, dataToLoad);
			}
		}

		protected override void DoSave (MonoBehaviour sceneObject, T data, string filepath, Action<bool> callback) 
		{
			Debug.Log ("BINARY SAVER :: SAVING TO FILE : " + filepath);
			bool success = false;
			try {
				// File.Create replaces any existing file at this path.
				using (FileStream file = File.Create(filepath)) {
					BinaryFormatter bf = new BinaryFormatter();
					bf.Serialize (file, data);
		                }
		                success = true;
			} catch (Exception e) {
				Debug.LogException (e);
				Debug.LogWarning ("BINARY SAVER :: PREVIOUS EXCEPTION WAS CATCHED");
			} finally {
				callback(success);
			}
		}

	}

}
