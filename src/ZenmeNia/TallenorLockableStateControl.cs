using System;
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// How a lockable item is unlocked: free, by a rewarded video, by a store purchase, or with gold.
    /// </summary>
    public enum TallenorLockType
    {
        Non,
        RV,
        IAP,
        Coins,
    }

    /// <summary>
    /// What a lockable item is: its id, how it is unlocked and what it costs.
    /// </summary>
    public class TallenorLockableItemData
    {
        public string itemId;
        public TallenorStoreID storeProductId;
        public int price;
        public TallenorLockType lockType;
        public string flurryKey;
    }

    /// <summary>
    /// Keeps which items are bought and which a rewarded video unlocked for now.
    /// </summary>
    public interface ITallenorLockStateModel
    {
        bool IsItemPurchased(string itemId);
        bool IsItemTempUnlocked(string itemId);
        void PurchaseItem(string itemId);
        void TempUnlockItem(string itemId);
        void ClearTempUnlockFlags();
    }

    /// <summary>
    /// The lock state of the items that have no state model of their own; rewarded-video unlocks
    /// last until Clear.
    /// </summary>
    public class ButtonStateData : ITallenorLockStateModel
    {
        private static ButtonStateData s_Instance;
        private readonly HashSet<string> m_Purchased = new HashSet<string>();
        private readonly HashSet<string> m_TempUnlocked = new HashSet<string>();

        public static ButtonStateData Instance
        {
            get { return s_Instance ?? (s_Instance = new ButtonStateData()); }
        }

        public bool IsItemPurchased(string itemId) { return m_Purchased.Contains(itemId); }
        public bool IsItemTempUnlocked(string itemId) { return m_TempUnlocked.Contains(itemId); }
        public void PurchaseItem(string itemId) { m_Purchased.Add(itemId); }
        public void TempUnlockItem(string itemId) { m_TempUnlocked.Add(itemId); }
        public void ClearTempUnlockFlags() { m_TempUnlocked.Clear(); }

        public void Clear()
        {
            ClearTempUnlockFlags();
        }
    }

    /// <summary>
    /// A button part that shows an item's lock: the price label for a gold item not yet bought, the
    /// get-free label for a rewarded-video lock, the lock label for a store lock. TryUnlock plays
    /// the rewarded video or asks the store.
    /// </summary>
    public abstract class TallenorLockableStateControl : TabTale.GameView
    {
        public enum LabelState
        {
            None,
            Price,
            RV,
            IAP,
        }

        [SerializeField]
        protected GameObject PriceLabel;

        [SerializeField]
        protected GameObject LockLabel;

        [SerializeField]
        protected GameObject GetFreeLabel;

        protected TallenorLockableItemData m_StateData;
        protected ITallenorLockStateModel m_StateModel;
        protected LabelState m_LabelState;

        /// <summary>
        /// Runs when a rewarded video has unlocked the item for now.
        /// </summary>
        public Action onTempUnlocked;

        [Inject]
        public TallenorGlobalRecordModel globalRecordModel { get; set; }

        [Inject]
        public TallenorStoreControl storeControl { get; set; }

        private ITallenorLockStateModel LockStateModel
        {
            get { return m_StateModel ?? ButtonStateData.Instance; }
        }

        public bool IsPurchased
        {
            get
            {
                switch (m_StateData.lockType)
                {
                    case TallenorLockType.Non:
                        return true;
                    case TallenorLockType.IAP:
                        return storeControl.IsPurchased(m_StateData.storeProductId);
                    default:
                        return storeControl.IsPurchased(m_StateData.storeProductId) || LockStateModel.IsItemPurchased(m_StateData.itemId) || LockStateModel.IsItemTempUnlocked(m_StateData.itemId);
                }
            }
        }

        public bool IsLocked
        {
            get { return !IsPurchased && (m_StateData.lockType == TallenorLockType.RV || m_StateData.lockType == TallenorLockType.IAP); }
        }

        public virtual void InitState(TallenorLockableItemData stateData, ITallenorLockStateModel stateModel)
        {
            m_StateData = stateData;
            m_StateModel = stateModel;
            UpdateState();
        }

        public abstract bool Purchase();

        public void UpdateState()
        {
            if (IsPurchased)
            {
                m_LabelState = LabelState.None;
            }
            else if (m_StateData.lockType == TallenorLockType.Coins)
            {
                m_LabelState = LabelState.Price;
            }
            else
            {
                m_LabelState = m_StateData.lockType == TallenorLockType.RV ? LabelState.RV : LabelState.IAP;
            }
            SetLabelActive(PriceLabel, m_LabelState == LabelState.Price);
            SetLabelActive(GetFreeLabel, m_LabelState == LabelState.RV);
            SetLabelActive(LockLabel, m_LabelState == LabelState.IAP);
        }

        private static void SetLabelActive(GameObject label, bool active)
        {
            if (label != null)
            {
                label.SetActive(active);
            }
        }

        /// <summary>
        /// A rewarded-video lock plays a video and unlocks the item for now once it is watched; a
        /// store lock asks the store to buy the product.
        /// </summary>
        protected void TryUnlock()
        {
            if (m_StateData.lockType == TallenorLockType.RV)
            {
                TallenorMainController.AdsControl.ShowRewardedVideo(m_StateData.flurryKey ?? m_StateData.itemId, watched =>
                {
                    if (watched)
                    {
                        OnRvReleased();
                    }
                });
            }
            else if (m_StateData.lockType == TallenorLockType.IAP)
            {
                storeControl.Purchase(m_StateData.storeProductId, success =>
                {
                    if (success)
                    {
                        UpdateState();
                    }
                });
            }
        }

        protected void OnRvReleased()
        {
            LockStateModel.TempUnlockItem(m_StateData.itemId);
            if (onTempUnlocked != null)
            {
                onTempUnlocked();
            }
            else
            {
                UpdateState();
            }
        }
    }
}
