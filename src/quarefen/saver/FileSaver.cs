using System;
using System.IO;
using UnityEngine;

namespace quarefen.saver
{
	/// <summary>
	/// Keeps each named save as a file in the data folder, plus a single backup of the previous
	/// save; subclasses choose the file format. The callback is called exactly once on every path.
	/// </summary>
	public abstract class FileSaver<T> where T : new()
	{
		protected abstract void DoSave(MonoBehaviour sceneObject, T data, string filepath, Action<bool> callback);

		protected abstract void DoLoad(MonoBehaviour sceneObject, string filepath, Action<bool, T> callback);

		private string GetFilepath(string name, string extension)
		{
			return Path.Combine(Application.persistentDataPath, name + extension);
		}

		public void Save(MonoBehaviour agent, string name, T data, Action<bool> callback)
		{
			string filepath = GetFilepath(name, SaveExtensions.SAVE_EXT);
			string oldFilepath = GetFilepath(name, SaveExtensions.OLD_EXT);
			callback = callback ?? (s => { });
			// Rotation happens before writing, so after a save the backup holds the last file,
			// even if the new write then fails.
			try
			{
				if (File.Exists(filepath))
				{
					File.Copy(filepath, oldFilepath, true);
				}
			}
			catch (Exception e)
			{
				Kilogger.Warn(e);
				Kilogger.Warn("FILE SAVER :: COULD NOT KEEP THE PREVIOUS SAVE, SKIPPING");
				callback(false);
				return;
			}
			DoSave(agent, data, filepath, callback);
		}

		/// <summary>
		/// Loads the file named after the type's full name, as the older saves were named.
		/// </summary>
		public void Load(MonoBehaviour agent, Action<bool, T> callback)
		{
			Load(agent, typeof(T).FullName, callback);
		}

		public void Load(MonoBehaviour agent, string name, Action<bool, T> callback)
		{
			callback = callback ?? ((s, d) => { });
			// Success passes straight through; any failure retries once from the backup, whose
			// result is final.
			DoLoad(agent, GetFilepath(name, SaveExtensions.SAVE_EXT), (success, data) =>
			{
				if (success)
				{
					callback(true, data);
				}
				else
				{
					DoLoad(agent, GetFilepath(name, SaveExtensions.OLD_EXT), callback);
				}
			});
		}
	}
}
