using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// Marks the lever of the stylist's clothes panel, the object that shows and hides it.
    /// </summary>
    public class GamePersonalStylistUIDressLever : MonoBehaviour
    {
        /// <summary>
        /// The lock state of the items the lever shows: rewarded-video unlocks last until cleared.
        /// </summary>
        public class LeverStateModel : ITallenorLockStateModel
        {
            private readonly HashSet<string> m_Purchased = new HashSet<string>();
            private readonly HashSet<string> m_TempUnlocked = new HashSet<string>();

            public bool IsItemPurchased(string itemId) { return m_Purchased.Contains(itemId); }
            public bool IsItemTempUnlocked(string itemId) { return m_TempUnlocked.Contains(itemId); }
            public void PurchaseItem(string itemId) { m_Purchased.Add(itemId); }
            public void TempUnlockItem(string itemId) { m_TempUnlocked.Add(itemId); }
            public void ClearTempUnlockFlags() { m_TempUnlocked.Clear(); }
        }
    }
}
