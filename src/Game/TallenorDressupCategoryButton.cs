/*
 * Implements one dressup category tab. Create instantiates the prefab and binds the tab to a
 * category's data, and the tab shows the selected or normal sprites for that category. Every tab
 * listens to one shared click signal and marks itself selected only when the dispatched button has
 * the same category ID. A click first goes through a lock control set up according to the current
 * GP type. An unpurchased tab hands the click to that control, and a purchased one dispatches the
 * signal.
 */
using ZenmeNia;
using UnityEngine.UI;
using UnityEngine;

namespace Game
{
    public class TallenorDressupCategoryButton : TallenorScrollDragButton
    {
        /// <summary>
        /// Resource path of the prefab that Create instantiates.
        /// </summary>
        private const string DefaultDressupCategoryPath = "prefabs/Dressup_Category";

        private TallenorDressupCategoryData m_DressupCategoryData;

        /// <summary>
        /// Stays false until a signal names this category; while it is true the tab ignores
        /// touches.
        /// </summary>
        private bool m_IsSelect = false;

        [Inject]
        public TallenorDressupCategoryBtnClickSignal dressupCategoryBtnClick { get; set; }
        [Inject]
        public TallenorDressupData DressupData { get; set; }

        protected override void AddListeners()
        {
            base.AddListeners();
            // Each live tab subscribes, so one dispatch reaches every tab, including the one that
            // sent it.
            dressupCategoryBtnClick.AddListener(OnDressupCategoryBtnClick);
        }

        protected override void RemoveListeners()
        {
            dressupCategoryBtnClick.RemoveListener(OnDressupCategoryBtnClick);
            base.RemoveListeners();
        }

        /// <summary>
        /// InitInfo reads the injected DressupData and models, so they must be set by the time
        /// Instantiate returns.
        /// </summary>
        public static TallenorDressupCategoryButton Create(string catergoryID, Transform parent)
        {
            var DressupCategoryBtn = TallenorLoad.Instantiate<TallenorDressupCategoryButton>(DefaultDressupCategoryPath, parent, TallenorLoad.TransStayOption.Non);
            DressupCategoryBtn.InitInfo(catergoryID);
            return DressupCategoryBtn;
        }

        [Inject]
        public TallenorGlobalRecordModel globalRecordModel { get; set; }
        [Inject]
        public TallenorDressStateModel dressStateModel { get; set; }
        [Inject]
        public GameGlobalData gameGlobalData { get; set; }


        [SerializeField]
        private Image m_CategoryIcon;
        [SerializeField]
        private Image m_CategoryBG;
        private GameButtonStateControl m_ButtonStateControl;

        private void InitInfo(string catergoryID)
        {
            m_DressupCategoryData = DressupData.GetCategoryData(catergoryID);
            // The object name becomes the category ID and is later used to build the lock item ID.
            this.name = m_DressupCategoryData.CategoryID;
            // m_IsSelect is still false here, so the tab starts with the normal sprites.
            ChangeStatus();
            var lockData = new TallenorLockableItemData();
            switch (globalRecordModel.CurGPType)
            {
                case GPType.Test_A:
                    // The scene ID is joined to the category ID, e.g. scene 3 and category "shoes"
                    // give "3shoes".
                    lockData.itemId = gameGlobalData.CurSceneID.ToString() + this.name;
                    lockData.storeProductId = TallenorStoreID.AllItems_A;
                    lockData.price = 0;
                    lockData.lockType = TallenorLockType.Non;
                    m_ButtonStateControl = GetComponentInChildren<GameButtonStateControl>();
                    m_ButtonStateControl.InitState(lockData, this.dressStateModel);
                    // The lock control's release callback is routed into OnClick, so purchase
                    // state is checked before selecting.
                    m_ButtonStateControl.OnReleased = OnClick;
                    break;
                case GPType.Test_B:
                    lockData.itemId = gameGlobalData.CurSceneID.ToString() + this.name;
                    lockData.storeProductId = TallenorStoreID.FullVersion_B;
                    lockData.price = 0;
                    // In Test_B only the bottom, shoes and accessories categories get the RV lock
                    // type; all others are unlocked.
                    if (m_DressupCategoryData.CategoryID == "bottom"
                        || m_DressupCategoryData.CategoryID == "shoes"
                        || m_DressupCategoryData.CategoryID == "accessories")
                    {
                        lockData.lockType = TallenorLockType.RV;
                    }
                    else
                    {
                        lockData.lockType = TallenorLockType.Non;
                    }
                    m_ButtonStateControl = GetComponentInChildren<GameButtonStateControl>();
                    m_ButtonStateControl.InitState(lockData, this.dressStateModel);
                    m_ButtonStateControl.OnReleased = OnClick;
                    break;
                // Same as Test_A apart from the store product ID.
                default:
                    lockData.itemId = gameGlobalData.CurSceneID.ToString() + this.name;
                    lockData.storeProductId = TallenorStoreID.AllItems;
                    lockData.price = 0;
                    lockData.lockType = TallenorLockType.Non;
                    m_ButtonStateControl = GetComponentInChildren<GameButtonStateControl>();
                    m_ButtonStateControl.InitState(lockData, this.dressStateModel);
                    m_ButtonStateControl.OnReleased = OnClick;
                    break;
            }
        }

        public TallenorDressupCategoryData DressupCategoryData
        {
            get { return m_DressupCategoryData; }
        }

        private void OnDressupCategoryBtnClick(TallenorDressupCategoryButton pBtn)
        {
            // Matches by category ID, not by reference, so the tab that sent the signal selects
            // itself and every other tab deselects.
            if (pBtn.DressupCategoryData.CategoryID == DressupCategoryData.CategoryID)
            {
                m_IsSelect = true;
            }
            else
            {
                m_IsSelect = false;
            }
            ChangeStatus();
        }

        private void ChangeStatus()
        {
            if (m_IsSelect)
            {
                TallenorSprite.SetSprite(m_CategoryIcon, DressupCategoryData.m_IconSelectedPath, true);
                TallenorSprite.SetSprite(m_CategoryBG, DressupCategoryData.m_BGSelectPath, true);
            }
            else
            {
                TallenorSprite.SetSprite(m_CategoryIcon, DressupCategoryData.m_IconNormalPath, true);
                TallenorSprite.SetSprite(m_CategoryBG, DressupCategoryData.m_BGNormalPath, true);
            }
        }

        protected override bool IsTouchEnabled
        {
            get
            {
                // A selected tab ignores touches, so tapping the current tab again does not
                // dispatch the signal again.
                if (m_IsSelect)
                {
                    return false;
                }
                return base.IsTouchEnabled;
            }
        }

        protected override void OnClick()
        {

            // While the item is not purchased the control's Work handles the click, and no signal
            // is sent, so the selection stays the same.
            if (!m_ButtonStateControl.IsPurchased)
            {
                m_ButtonStateControl.Work();
                return;
            }
            // All subscribed tabs receive this, and this tab marks itself selected in
            // OnDressupCategoryBtnClick.
            dressupCategoryBtnClick.Dispatch(this);
        }
    }
}
