/*
 * Stores a T as encrypted JSON and reads it back, serving as the file-format half of FileSaver.
 * Saving and loading both salt Rfc2898DeriveBytes with the bytes of a per-install key file. Both
 * then draw the key and the IV from the derived stream in the same order, so the two methods must
 * stay in step.
 */
using System.Security.Cryptography;
using System.Text;
using System;
using System.IO;
using UnityEngine;

namespace quarefen.saver
{
    public class EncryptedJsonFileSaver<T> : FileSaver<T>
        where T : new()
    {
        /// <summary>
        /// Used with the key file bytes as the derivation salt; changing it makes every earlier
        /// save undecryptable, and DoLoad then reports failure.
        /// </summary>
        private static string PASSWORD = "PLACEHOLDER_PASSWORD";
        private static string KEY_FILENAME = "fluffyfall.crkey";

        public EncryptedJsonFileSaver() : base()
        { }

        private string KeyPath{
            get => Path.Combine(Application.persistentDataPath, KEY_FILENAME);
        }

        /// <summary>
        /// Returns the salt shared by saving and loading: a GUID's 16 bytes written to the key file
        /// the first time, then read back unchanged; deleting that file yields a new salt, so older
        /// saves no longer decrypt.
        /// </summary>
        private byte[] GetEncryptionKey(){
            byte[] key = null;
            if(File.Exists(KeyPath)){
                key = File.ReadAllBytes(KeyPath);
            }else{
                key = Guid.NewGuid().ToByteArray();
                File.WriteAllBytes(KeyPath, key);
            }
            return key;
        }

        /// <summary>
        /// Copies array1 to the front of a new array and array2 after it, e.g. lengths 3 and 2 give
        /// 5 bytes with array2 starting at index 3.
        /// </summary>
        private byte[] Concat(byte[] array1, byte[] array2){
            byte[] array3 = new byte[array1.Length + array2.Length];
            var i = 0;
            for(; i < array1.Length; i++){
                array3[i] = array1[i];
            }
            for(var j = 0 ; j < array2.Length; j++){
                array3[i + j] = array2[j];
            }
            return array3;
        }

        protected override void DoSave(MonoBehaviour sceneObject, T data, string filepath, Action<bool> callback)
        {
            Debug.Log("ENCRYPTERD SAVER :: SAVING TO FILE : " + filepath);
            string json = JsonUtility.ToJson(data);

            bool success = false;

            try
            {

                var key = GetEncryptionKey();
                var pdb = new Rfc2898DeriveBytes(PASSWORD, key);

                var encryptor = new RijndaelManaged();
                // With RijndaelManaged's default 256-bit key and 128-bit block this takes 32
                // bytes, and the next call takes the following 16 bytes of the same derived stream
                // as the IV.
                encryptor.Key = pdb.GetBytes(encryptor.KeySize / 8);
                encryptor.IV = pdb.GetBytes(encryptor.BlockSize / 8);

                using (var stream = File.Create(filepath))
                {
                    using (var encrypto = encryptor.CreateEncryptor(encryptor.Key, encryptor.IV))
                        using (var crypto = new CryptoStream(stream, encrypto, CryptoStreamMode.Write))
                        { 
                            using (var writer = new StreamWriter(crypto))
                            {
                                writer.Write(json);
                            }
                        }
                }

                success = true;
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
                Debug.Log("ENCRYPTED SAVER :: PREVIOUS EXCEPTION WAS CATCHED");
            }
            finally{
                // Runs on both paths, so any exception inside the try still reaches the caller
                // once, as false.
                callback(success);
            }
            
        }

        protected override void DoLoad(MonoBehaviour sceneObject, string filepath, Action<bool, T> callback)
        {
            Debug.Log("ENCRYPTED LOADER :: LOADING FROM FILE : " + filepath);
            T result = new T();
            bool success = false;
            try
            {
                var key = GetEncryptionKey();
                var pdb = new Rfc2898DeriveBytes(PASSWORD, key);

                var decryptor = new RijndaelManaged();
                decryptor.Key = pdb.GetBytes(decryptor.KeySize / 8);
                decryptor.IV = pdb.GetBytes(decryptor.BlockSize / 8);

                using (var stream = File.OpenRead(filepath))
                {
                    using(ICryptoTransform decrypto = decryptor.CreateDecryptor(decryptor.Key, decryptor.IV))
                    using ( CryptoStream cryptoStream = new CryptoStream(stream, decrypto, CryptoStreamMode.Read))
                    using (StreamReader reader = new StreamReader(cryptoStream, Encoding.UTF8))
                    {
                        result = JsonUtility.FromJson<T>(reader.ReadToEnd());
                    }
                }

                // Unlike JsonFileSaver, result is not reset here, so on this path the callback
                // receives false with a null value.
                if(result == null){
                    throw new Exception("Filesave was empty");
                }
                success = true;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Debug.Log("ENCRYPTED LOADER :: PREVIOUS EXCEPTION WAS CATCHED");
            }
            finally
            {
                callback(success, result);
            }
        }
    }
}
