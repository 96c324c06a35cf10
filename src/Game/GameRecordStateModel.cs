using System.Collections.Generic;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// A persisted store of whole numbers by key, read from record_state.json on first access and
    /// saved on each SetData.
    /// </summary>
    public class GameRecordStateModel
    {
        private const string FileName = "record_state.json";

        private Dictionary<string, int> m_Values;

        private Dictionary<string, int> Values
        {
            get
            {
                if (m_Values == null)
                {
                    m_Values = TallenorJsonFile.Load<Dictionary<string, int>>(FileName);
                }
                return m_Values;
            }
        }

        public bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        /// <summary>
        /// Stores the value under the key and saves the store.
        /// </summary>
        public void SetData(string key, int value)
        {
            Values[key] = value;
            TallenorJsonFile.Save(FileName, Values);
        }

        /// <summary>
        /// The value stored under the key, or 0 when there is none.
        /// </summary>
        public int GetInt(string key)
        {
            int value;
            return Values.TryGetValue(key, out value) ? value : 0;
        }
    }
}
