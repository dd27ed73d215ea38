using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace quarefen.saver
{
	/// <summary>
	/// Encrypts the JsonUtility output of T with Rijndael, using a key and IV derived from a fixed
	/// password and a per-device salt file.
	/// </summary>
	public class EncryptedJsonFileSaver<T> : FileSaver<T> where T : new()
	{
		private static string PASSWORD = "PLACEHOLDER_PASSWORD";
		private static string KEY_FILENAME = "fluffyfall.crkey";

		private string KeyPath
		{
			get { return Path.Combine(Application.persistentDataPath, KEY_FILENAME); }
		}

		/// <summary>
		/// Reads the salt file, or creates it from a fresh 16-byte Guid on first use; deleting this
		/// file makes every existing encrypted save unreadable.
		/// </summary>
		private byte[] GetEncryptionKey()
		{
			if (File.Exists(KeyPath))
			{
				return File.ReadAllBytes(KeyPath);
			}
			byte[] key = Guid.NewGuid().ToByteArray();
			File.WriteAllBytes(KeyPath, key);
			return key;
		}

		/// <summary>
		/// Key must be taken before IV: both come from one byte stream, so swapping the order
		/// yields different values and breaks decryption of existing saves.
		/// </summary>
		private RijndaelManaged CreateCipher()
		{
			var pdb = new Rfc2898DeriveBytes(PASSWORD, GetEncryptionKey());
			var cipher = new RijndaelManaged();
			cipher.Key = pdb.GetBytes(cipher.KeySize / 8);
			cipher.IV = pdb.GetBytes(cipher.BlockSize / 8);
			return cipher;
		}

		protected override void DoSave(MonoBehaviour sceneObject, T data, string filepath, Action<bool> callback)
		{
			Kilogger.Info("ENCRYPTED SAVER :: SAVING TO FILE : " + filepath);
			bool success = false;
			try
			{
				string json = JsonUtility.ToJson(data);
				var encryptor = CreateCipher();
				// Disposing the writer flushes it and the CryptoStream, which writes the final
				// padded block; the data is incomplete until then.
				using (var stream = File.Create(filepath))
				using (var encrypto = encryptor.CreateEncryptor(encryptor.Key, encryptor.IV))
				using (var crypto = new CryptoStream(stream, encrypto, CryptoStreamMode.Write))
				using (var writer = new StreamWriter(crypto))
				{
					writer.Write(json);
				}
				success = true;
			}
			catch (Exception e)
			{
				Kilogger.Warn(e);
				Kilogger.Warn("ENCRYPTED SAVER :: AN EXCEPTION OCCURED DURING SAVE, SKIPPING");
			}
			finally
			{
				callback(success);
			}
		}

		protected override void DoLoad(MonoBehaviour sceneObject, string filepath, Action<bool, T> callback)
		{
			Kilogger.Info("ENCRYPTED LOADER :: LOADING FROM FILE : " + filepath);
			T result = new T();
			bool success = false;
			try
			{
				var decryptor = CreateCipher();
				using (var stream = File.OpenRead(filepath))
				using (ICryptoTransform decrypto = decryptor.CreateDecryptor(decryptor.Key, decryptor.IV))
				using (CryptoStream cryptoStream = new CryptoStream(stream, decrypto, CryptoStreamMode.Read))
				using (StreamReader reader = new StreamReader(cryptoStream, Encoding.UTF8))
				{
					result = JsonUtility.FromJson<T>(reader.ReadToEnd());
				}
				// A null result counts as a failure so the caller falls back to the backup.
				if (result == null)
				{
					throw new Exception("Filesave was empty");
				}
				success = true;
			}
			catch (Exception e)
			{
				Kilogger.Warn(e);
				Kilogger.Warn("ENCRYPTED LOADER :: AN EXCEPTION OCCURED DURING LOADING, SKIPPING");
			}
			finally
			{
				callback(success, result);
			}
		}
	}
}
