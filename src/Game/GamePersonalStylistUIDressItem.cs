using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// A clothes button of the stylist's page, keyed by its item id; an item not owned runs its
    /// unlock flow instead of the request, and the request follows once it is released.
    /// </summary>
    public class GamePersonalStylistUIDressItem : TallenorUISelectableButton
    {
        [SerializeField]
        private Image m_Icon;

        private GameButtonStateControl m_StateControl;

        [Inject]
        public TallenorGlobalRecordModel globalRecordModel { get; set; }

        [Inject]
        public TallenorDressStateModel dressStateModel { get; set; }

        public Image IconImage
        {
            get { return m_Icon; }
        }

        public Camera uiCamera
        {
            get { return TallenorMainController.UICamera; }
        }

        public bool IsLocked
        {
            get { return m_StateControl != null && !m_StateControl.IsPurchased; }
        }

        public void Init(TallenorRoleDressItemHolder itemHolder)
        {
            name = itemHolder.id;
            itemHolder.LinkedDressItemHolder.LoadIconImage(m_Icon, false);
            m_StateControl = GetComponentInChildren<GameButtonStateControl>(true);
            if (m_StateControl != null)
            {
                m_StateControl.InitState(CreateStateData(itemHolder), dressStateModel);
                m_StateControl.OnReleased = OnClick;
            }
        }

        /// <summary>
        /// As in the dress-up scenes: Test_B sells everything in the full version, the other
        /// groups keep the item's own lock.
        /// </summary>
        protected virtual TallenorLockableItemData CreateStateData(TallenorRoleDressItemHolder itemHolder)
        {
            var group = globalRecordModel.CurGPType;
            return new TallenorLockableItemData
            {
                itemId = itemHolder.id,
                storeProductId = group == GPType.Test_B ? TallenorStoreID.FullVersion_B : group == GPType.Test_A ? TallenorStoreID.AllItems_A : TallenorStoreID.AllItems,
                price = itemHolder.price,
                lockType = group == GPType.Test_B ? TallenorLockType.Non : itemHolder.lockType,
                flurryKey = string.Format("{0}_{1}_{2:D3}", itemHolder.ParentHolder.id, itemHolder.LinkedDressItemHolder.ParentHolder.id, itemHolder.order + 1),
            };
        }

        protected override void OnClick()
        {
            if (IsLocked)
            {
                m_StateControl.Work();
                return;
            }
            base.OnClick();
        }
    }
}
