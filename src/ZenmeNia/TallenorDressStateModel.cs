using System.Collections.Generic;

namespace ZenmeNia
{
    /// <summary>
    /// The dress items bought and the main role's outfit (kept in dress_state.json under the
    /// persistent data path), and the items a rewarded video unlocked for now.
    /// </summary>
    public class TallenorDressStateModel : ITallenorLockStateModel
    {
        private class StateData
        {
            public HashSet<string> Purchased { get; set; } = new HashSet<string>();
            public List<string> Worn { get; set; }
        }

        private StateData m_Data;
        private readonly HashSet<string> m_TempUnlocked = new HashSet<string>();

        private const string FileName = "dress_state.json";

        private StateData Data
        {
            get
            {
                if (m_Data == null)
                {
                    m_Data = TallenorJsonFile.Load<StateData>(FileName);
                }
                return m_Data;
            }
        }

        public bool IsItemPurchased(string itemId) { return Data.Purchased.Contains(itemId); }
        public bool IsItemTempUnlocked(string itemId) { return m_TempUnlocked.Contains(itemId); }
        public void TempUnlockItem(string itemId) { m_TempUnlocked.Add(itemId); }
        public void ClearTempUnlockFlags() { m_TempUnlocked.Clear(); }

        public void PurchaseItem(string itemId)
        {
            if (Data.Purchased.Add(itemId))
            {
                Save();
            }
        }

        /// <summary>
        /// The ids the main role wears; null until an outfit was first kept.
        /// </summary>
        public List<string> WornItemIds
        {
            get { return Data.Worn == null ? null : new List<string>(Data.Worn); }
            set
            {
                Data.Worn = new List<string>(value);
                Save();
            }
        }

        private void Save()
        {
            TallenorJsonFile.Save(FileName, Data);
        }
    }
}
