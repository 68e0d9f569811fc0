using System.Collections.Generic;
using System.IO;
using Encryption;
using GALVOVEL.LitJson;
using UnityEngine;

namespace GALVOVEL.Utils
{
    /// <summary>
    /// Local key-value data (tokens, data tables), kept in one file encrypted with the app signature key.
    /// </summary>
    internal class FileManager : Singleton<FileManager>
    {
        private readonly object syncRoot = new object();
        private readonly Dictionary<string, string> data = new Dictionary<string, string>();
        private string filePath;
        private AesCipher cipher;

        internal void SetFilePath()
        {
            filePath = Path.Combine(Application.persistentDataPath, "galvovel.dat");
        }

        internal void LoadFile(string appSignatureKey)
        {
            lock (syncRoot)
            {
                cipher = new AesCipher(appSignatureKey);
                data.Clear();
                if (!File.Exists(filePath))
                {
                    return;
                }

                var json = JsonMapper.ToObject(cipher.Decrypt(File.ReadAllBytes(filePath)).TrimEnd('\0'));
                foreach (var key in json.Keys)
                {
                    data[key] = json[key]?.ToString() ?? string.Empty;
                }
            }
        }

        internal string LoadData(string key)
        {
            lock (syncRoot)
            {
                return data.TryGetValue(key, out var value) ? value : string.Empty;
            }
        }

        internal void AddData(string key, string value)
        {
            lock (syncRoot)
            {
                data[key] = value;
            }
        }

        internal void DeleteData(string key)
        {
            lock (syncRoot)
            {
                data.Remove(key);
            }
        }

        internal void SaveData()
        {
            lock (syncRoot)
            {
                File.WriteAllBytes(filePath, cipher.Encrypt(JsonMapper.ToJson(data)));
            }
        }
    }
}
