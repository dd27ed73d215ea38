using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace quarefen.saver
{
	/// <summary>
	/// Saves or loads T as a binary file written by the BinaryFormatter; T and everything it holds
	/// must be [Serializable].
	/// </summary>
	public class BinaryFileSaver<T> : FileSaver<T> where T : new()
	{
		protected override void DoLoad(MonoBehaviour sceneObject, string filepath, Action<bool, T> callback)
		{
			Kilogger.Info("BINARY LOADER :: LOADING FROM FILE : " + filepath);
			T dataToLoad = new T();
			bool success = false;
			try
			{
				using (FileStream file = File.OpenRead(filepath))
				{
					BinaryFormatter bf = new BinaryFormatter();
					dataToLoad = (T)bf.Deserialize(file);
				}
				if (dataToLoad == null)
				{
					throw new Exception("Filesave was empty");
				}
				success = true;
			}
			catch (Exception e)
			{
				Kilogger.Warn(e);
				Kilogger.Warn("BINARY LOADER :: AN EXCEPTION OCCURED DURING LOADING, SKIPPING");
			}
			finally
			{
				callback(success, dataToLoad);
			}
		}

		protected override void DoSave(MonoBehaviour sceneObject, T data, string filepath, Action<bool> callback)
		{
			Kilogger.Info("BINARY SAVER :: SAVING TO FILE : " + filepath);
			bool success = false;
			try
			{
				using (FileStream file = File.Create(filepath))
				{
					BinaryFormatter bf = new BinaryFormatter();
					bf.Serialize(file, data);
				}
				success = true;
			}
			catch (Exception e)
			{
				Kilogger.Warn(e);
				Kilogger.Warn("BINARY SAVER :: AN EXCEPTION OCCURED DURING SAVE, SKIPPING");
			}
			finally
			{
				callback(success);
			}
		}
	}
}
