using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// A persisted store of whole numbers by key. It is read from record_state.json under the
    /// persistent data path on first access (a missing or unreadable file gives an empty store)
    /// and saved on each SetData.
    /// </summary>
    public class GameRecordStateModel
    {
        public const string FileName = "record_state.json";

        private static readonly JsonSerializerOptions s_JsonOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
        };

        private Dictionary<string, int> m_Values;

        public static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        private Dictionary<string, int> Values
        {
            get
            {
                if (m_Values == null)
                {
                    m_Values = Load();
                }
                return m_Values;
            }
        }

        public bool HasKey(string key)
        {
            return key != null && Values.ContainsKey(key);
        }

        /// <summary>
        /// Stores the value under the key and saves the store.
        /// </summary>
        public void SetData(string key, int value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            Values[key] = value;
            Save();
        }

        /// <summary>
        /// The value stored under the key, or 0 when there is none.
        /// </summary>
        public int GetInt(string key)
        {
            int value;
            return key != null && Values.TryGetValue(key, out value) ? value : 0;
        }

        private void Save()
        {
            var path = FilePath;
            try
            {
                File.WriteAllText(path, JsonSerializer.Serialize(Values, s_JsonOptions));
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("GameRecordStateModel: cannot save {0}: {1}", path, e.Message));
            }
        }

        private static Dictionary<string, int> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                return new Dictionary<string, int>();
            }
            try
            {
                return JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(path), s_JsonOptions) ?? new Dictionary<string, int>();
            }
            catch (Exception e)
            {
                Debug.LogWarning(string.Format("GameRecordStateModel: cannot read {0}, starting empty: {1}", path, e.Message));
                return new Dictionary<string, int>();
            }
        }
    }
}
