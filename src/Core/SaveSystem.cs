/*
 * Persists one save-data object for a subclass. Awake reads the file, decrypts it and passes the
 * JSON text to LoadJson, then calls CompletedLoad. Save serializes _AppData with LitJson, encrypts
 * it and overwrites the file, then calls CompletedSave. Subclasses supply the key, the IV, the
 * data object and the parsing, and a file only loads with the key and IV it was written with.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using LitJson;

namespace UnityGame.Core
{
    [Serializable]
    public class SaveDataBase
    {
    }

    /// <summary>
    /// Keeps the app data as JSON (LitJson) encrypted with AES-128-CBC in a file under
    /// Application.persistentDataPath. Loaded in Awake, written by Save.
    /// </summary>
    public abstract class SaveSystem : Singleton<SaveSystem>
    {
        //==================================================
        //
        //  Set
        //
        //==================================================

        private const string FileName = "save.dat";

        /// <summary>
        /// Its UTF-8 bytes become the AES key, so their count must be a legal AES key length (16,
        /// 24 or 32) or CreateAes throws.
        /// </summary>
        protected abstract string AesKey { get; }
        /// <summary>
        /// Its UTF-8 bytes must be exactly 16, one AES block, or EncryptCbc and DecryptCbc throw.
        /// </summary>
        protected abstract string AesIV { get; }

        //==================================================
        //
        //  Property
        //
        //==================================================

        protected abstract SaveDataBase _AppData { get; }

        private string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        //==================================================
        //
        //  Function
        //
        //==================================================

        protected abstract void LoadJson(string json);
        protected abstract void CompletedLoad();
        protected abstract void CompletedSave();

        private void Awake()
        {
            // A missing file, or one that does not decrypt or parse, leaves the defaults.
            if (File.Exists(FilePath))
            {
                // A wrong key or IV, a damaged file (bad padding) or an exception from LoadJson
                // all land in the catch below.
                try
                {
                    LoadJson(Decrypt(File.ReadAllBytes(FilePath)));
                }
                catch (Exception e)
                {
                    Debug.Log("SaveSystem: load failed, using defaults. " + e.Message);
                }
            }

            // Called on every path, including after a failed load, so subclasses can rely on it to
            // finish startup.
            CompletedLoad();
        }

        public void Save()
        {
            var bytes = Encrypt(JsonMapper.ToJson(_AppData));
            Directory.CreateDirectory(Application.persistentDataPath);
            // Replaces the whole file; an IO exception propagates to the caller and CompletedSave
            // is then not called.
            File.WriteAllBytes(FilePath, bytes);

            CompletedSave();
        }

        private Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.KeySize = 128;
            aes.Key = Encoding.UTF8.GetBytes(AesKey);
            return aes;
        }

        private byte[] Encrypt(string text)
        {
            using (var aes = CreateAes())
            {
                return aes.EncryptCbc(Encoding.UTF8.GetBytes(text), Encoding.UTF8.GetBytes(AesIV), PaddingMode.PKCS7);
            }
        }

        private string Decrypt(byte[] data)
        {
            using (var aes = CreateAes())
            {
                return Encoding.UTF8.GetString(aes.DecryptCbc(data, Encoding.UTF8.GetBytes(AesIV), PaddingMode.PKCS7));
            }
        }
    }
}
