// Stands in for the server connector library's persistence (DavinciConnector.IPersistence,
// FilePersistence, MemoryPersistence): values stored as JSON under a key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace DavinciConnector
{
    public interface IPersistence
    {
        /// <summary>
        /// The stored value, or defaultValue when the key is missing or unreadable. Each call
        /// returns a fresh copy.
        /// </summary>
        T Get<T>(string key, T defaultValue);

        /// <summary>
        /// Stores a copy of the value; a null value removes the key. False when it could not be
        /// written.
        /// </summary>
        bool Put<T>(string key, T value);

        bool Has(string key);

        bool Remove(string key);
    }

    /// <summary>
    /// One AES-encrypted JSON file a key, under the folder.
    /// </summary>
    public partial class FilePersistence : IPersistence
    {
        private readonly string m_folder;
        private readonly byte[] m_key;

        public FilePersistence(string folder, byte[] key)
        {
            m_folder = folder;
            m_key = key;
        }

        public string Folder
        {
            get { return m_folder; }
        }

        public T Get<T>(string key, T defaultValue)
        {
            string path = GetPath(key);
            if (!File.Exists(path))
            {
                return defaultValue;
            }
            try
            {
                string json = Encryption.DecryptString(File.ReadAllBytes(path), m_key);
                T value = JsonConvert.DeserializeObject<T>(json, Utils.JsonSettings);
                return value == null ? defaultValue : value;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("FilePersistence: could not read '" + key + "': " + e.Message);
                return defaultValue;
            }
        }

        public bool Put<T>(string key, T value)
        {
            if (value == null)
            {
                return Remove(key);
            }
            string path = GetPath(key);
            try
            {
                Directory.CreateDirectory(m_folder);
                string json = JsonConvert.SerializeObject(value, Utils.JsonSettings);
                string temp = path + ".tmp";
                File.WriteAllBytes(temp, Encryption.EncryptString(json, m_key));
                File.Move(temp, path, true);
                return true;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("FilePersistence: could not write '" + key + "': " + e.Message);
                return false;
            }
        }

        public bool Has(string key)
        {
            return File.Exists(GetPath(key));
        }

        public bool Remove(string key)
        {
            string path = GetPath(key);
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                return true;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("FilePersistence: could not remove '" + key + "': " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Letters, digits, '-', '_' and '.' are kept; any other character becomes '%XX'.
        /// </summary>
        private string GetPath(string key)
        {
            StringBuilder name = new StringBuilder();
            foreach (char c in key ?? string.Empty)
            {
                if (char.IsLetterOrDigit(c) && c < 128 || c == '-' || c == '_' || c == '.')
                {
                    name.Append(c);
                }
                else
                {
                    name.Append('%').Append(((int)c).ToString("X2"));
                }
            }
            return Path.Combine(m_folder, name + ".dat");
        }
    }

    /// <summary>
    /// Keeps the values as JSON in memory, for one run only.
    /// </summary>
    public partial class MemoryPersistence : IPersistence
    {
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

        public T Get<T>(string key, T defaultValue)
        {
            string json;
            if (key == null || !m_values.TryGetValue(key, out json))
            {
                return defaultValue;
            }
            T value = JsonConvert.DeserializeObject<T>(json, Utils.JsonSettings);
            return value == null ? defaultValue : value;
        }

        public bool Put<T>(string key, T value)
        {
            if (key == null)
            {
                return false;
            }
            if (value == null)
            {
                return Remove(key);
            }
            m_values[key] = JsonConvert.SerializeObject(value, Utils.JsonSettings);
            return true;
        }

        public bool Has(string key)
        {
            return key != null && m_values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return key != null && m_values.Remove(key);
        }
    }
}
