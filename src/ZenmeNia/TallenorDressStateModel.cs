using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// The dress items bought (kept in dress_state.json under the persistent data path) and those a
    /// rewarded video unlocked for now.
    /// </summary>
    public class TallenorDressStateModel : ITallenorLockStateModel
    {
        private HashSet<string> m_Purchased;
        private readonly HashSet<string> m_TempUnlocked = new HashSet<string>();

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "dress_state.json"); }
        }

        private HashSet<string> Purchased
        {
            get
            {
                if (m_Purchased == null)
                {
                    m_Purchased = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<HashSet<string>>(File.ReadAllText(FilePath))
                        : new HashSet<string>();
                }
                return m_Purchased;
            }
        }

        public bool IsItemPurchased(string itemId) { return Purchased.Contains(itemId); }
        public bool IsItemTempUnlocked(string itemId) { return m_TempUnlocked.Contains(itemId); }
        public void TempUnlockItem(string itemId) { m_TempUnlocked.Add(itemId); }
        public void ClearTempUnlockFlags() { m_TempUnlocked.Clear(); }

        public void PurchaseItem(string itemId)
        {
            if (Purchased.Add(itemId))
            {
                File.WriteAllText(FilePath, JsonSerializer.Serialize(Purchased));
            }
        }
    }
}
