/*
 * Controls one clickable item in the dressup item list. Create instantiates the prefab and hands
 * it the item holder. Init then loads the icon, sets the selected mark from whether the current
 * role wears the item, wires the lock/purchase state control and shows the new-reward flag. A
 * click on an unpurchased item goes to the state control. Otherwise the click toggles the item on
 * the role, and on completion TallenorDressupItemBtnClickSignal is dispatched. Every live item
 * button listens to that signal and refreshes its mark. Putting an item on also plays effects, may
 * clear a conflicting profile prop, updates contest-place state and clears the new flag.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.context.api;
using ZenmeNia;
using System;

namespace Game
{
    /// <summary>
    /// UI控件下某个商品选项的点击控制类
    /// </summary>
    public class TallenorDressupItemButton : TallenorScrollDragButton
    {
        [HideInInspector]
        public int price;

        /// <summary>
        /// Set only by InitInfo; nearly every method dereferences it, so buttons must be made
        /// through Create.
        /// </summary>
        protected TallenorRoleDressItemHolder m_DressItemData;
        [Inject]
        public GoldUpdateSignal mGoldUpdateSignal { get; set; }
        [SerializeField]
        private Image m_Icon;

        [SerializeField]
        private Image m_Select;

        [Inject]
        public GameGLDControl gldControl { get; set; }

        [Inject]
        public TallenorRoleControl roleControl { get; set; }

        [Inject]
        public TallenorDressupItemBtnClickSignal dressupItemBtnClickSignal { get; set; }

        protected GameButtonStateControl m_ButtonState;

        public TallenorRoleDressItemHolder DressupItemData { get { return m_DressItemData; } }

        /// <summary>
        /// InitInfo runs right after instantiation and reads injected roleControl, gldControl and
        /// globalRecordModel, so these must already be set by then.
        /// </summary>
        public static TallenorDressupItemButton Create(string prefabsPath, TallenorRoleDressItemHolder item, Transform parent)
        {
            TallenorDressupItemButton button = TallenorLoad.Instantiate<TallenorDressupItemButton>(prefabsPath, parent, TallenorLoad.TransStayOption.Non);
            button.InitInfo(item);
            return button;
        }

        protected void InitInfo(TallenorRoleDressItemHolder item)
        {
            m_DressItemData = item;
            // Names the GameObject after the item ID.
            name = item.id;
            price = item.price;
            Init();
        }

        [SerializeField]
        private GameObject m_NewFlagGo;

        /// <summary>
        /// Order matters: ChangeStatus needs the item data, and InitStateControl hooks OnClick into
        /// the found state control.
        /// </summary>
        protected void Init()
        {
            m_DressItemData.LinkedDressItemHolder.LoadIconImage(m_Icon, false);
            ChangeStatus();
            InitStateControl();
            InitNewFlag();
        }

        [Inject]
        public TallenorDressStateModel dressStateModel { get; set; }

        [Inject]
        public TallenorGlobalRecordModel globalRecordModel { get; set; }

        private void InitStateControl()
        {
            m_ButtonState = GetComponentInChildren<GameButtonStateControl>();
            // Without a state control, m_ButtonState stays null and OnClick skips the purchase
            // check, toggling the item directly.
            if (m_ButtonState == null) { return; }

            var iData = new TallenorLockableItemData();
            // The three branches differ only in store product ID and lock type; Test_B forces the
            // lock type to Non.
            switch (globalRecordModel.CurGPType)
            {
                case GPType.Test_A:
                    iData.itemId = m_DressItemData.id;
                    iData.storeProductId = TallenorStoreID.AllItems_A;
                    iData.price = m_DressItemData.price;
                    iData.lockType = m_DressItemData.lockType;
                    // Example: parent ID "a", linked parent ID "b", order 4 gives "a_b_005". The
                    // order is shifted by one and padded to three digits.
                    iData.flurryKey = string.Format("{0}_{1}_{2:D3}", m_DressItemData.ParentHolder.id, m_DressItemData.LinkedDressItemHolder.ParentHolder.id, m_DressItemData.order + 1);
                    m_ButtonState.InitState(iData, dressStateModel);
                    // Release on the state control is routed to this button's OnClick.
                    m_ButtonState.OnReleased = OnClick;
                    break;

                case GPType.Test_B:
                    iData.itemId = m_DressItemData.id;
                    iData.storeProductId = TallenorStoreID.FullVersion_B;
                    iData.price = m_DressItemData.price;
                    iData.lockType = TallenorLockType.Non;
                    iData.flurryKey = string.Format("{0}_{1}_{2:D3}", m_DressItemData.ParentHolder.id, m_DressItemData.LinkedDressItemHolder.ParentHolder.id, m_DressItemData.order + 1);
                    m_ButtonState.InitState(iData, dressStateModel);
                    m_ButtonState.OnReleased = OnClick;
                    break;
                    
                default:
                    iData.itemId = m_DressItemData.id;
                    iData.storeProductId = TallenorStoreID.AllItems;
                    iData.price = m_DressItemData.price;
                    iData.lockType = m_DressItemData.lockType;
                    iData.flurryKey = string.Format("{0}_{1}_{2:D3}", m_DressItemData.ParentHolder.id, m_DressItemData.LinkedDressItemHolder.ParentHolder.id, m_DressItemData.order + 1);
                    m_ButtonState.InitState(iData, dressStateModel);
                    m_ButtonState.OnReleased = OnClick;
                    break;
                    
            }
            
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            // Every item button subscribes, so a single dispatch refreshes the selected mark on
            // all buttons in the list.
            dressupItemBtnClickSignal.AddListener(OnDressupItemBtnClick);
        }

        protected override void RemoveListeners()
        {
            dressupItemBtnClickSignal.RemoveListener(OnDressupItemBtnClick);
            base.RemoveListeners();
        }

        private void OnDressupItemBtnClick(TallenorDressupItemButton button)
        {
            ChangeStatus();
        }

        /// <summary>
        /// Runs at init and on every item-click dispatch. Each dressed item also pushes the Dressup
        /// styling state, so that update repeats once per dressed button.
        /// </summary>
        private void ChangeStatus()
        {
            if (roleControl.CurRole.Dress.ItemIsDressed(m_DressItemData.id))
            {
                gldControl.StateUnit.UpdateStylingState(GameGLDStylingStateType.Dressup);
                m_Select.gameObject.SetActive(true);
            }
            else
            {
                m_Select.gameObject.SetActive(false);
            }
        }

        protected override void OnClick()
        {
            // An unpurchased item only starts the state control's work; nothing is put on or taken
            // off.
            if (m_ButtonState != null && m_ButtonState.IsPurchased == false)
            {
                m_ButtonState.Work();
                return;
            }

            // The selected mark stands for "dressed"; ChangeStatus keeps it in step with
            // ItemIsDressed.
            if (!m_Select.gameObject.activeInHierarchy)
            {
                // The signal is dispatched from the completion callback, so button refreshes and
                // the UI control's animation run after the role has handled the add.
                roleControl.CurRole.Dress.AddDressItem(m_DressItemData.id, delegate(TallenorDressItemModelSet modelSet)
                {
                    dressupItemBtnClickSignal.Dispatch(this);
                });

                // These steps run right after the add is requested, without waiting for its
                // callback.
                PlayEffect(m_DressItemData.id);
                ProcessConflictWithPersonalProp();
                UpdateStylingItemContestPlaceChanceState(m_DressItemData.lockType);
                CancelNewFlag();
            }
            else
            {
                roleControl.CurRole.Dress.RemoveDressItem(m_DressItemData.id, delegate()
                {
                    dressupItemBtnClickSignal.Dispatch(this);
                });
            }
        }

        /// <summary>
        /// Later checks overwrite earlier ones. An ID containing both "top" and "shoe" gets
        /// Particle_shoes, and "sock" shares the bottom particle. An ID matching none leaves par
        /// empty and spawns no extra particle.
        /// </summary>
        private void PlayEffect(string id)
        {
            string par = string.Empty;
            if (id.Contains("top"))
            {
                par = "Particle_top";
            }
            if (id.Contains("bottom"))
            {
                par = "particle_bottom";
            }
            if (id.Contains("sock"))
            {
                par = "particle_bottom";
            }
            if (id.Contains("shoe"))
            {
                par = "Particle_shoes";
            }
            if (id.Contains("necklace") || id.Contains("earring") || id.Contains("glasses"))
            {
                par = "Particle_accessories";
            }
            TallenorDressItemModelSet modelSet = roleControl.CurRole.Dress.GetDressItem(id);
            // Runs once per renderer of the item, so an item with three renderers spawns three
            // particles and plays the click sound three times.
            modelSet.ItemRenderers.ForEach(delegate(SkinnedMeshRenderer smr)
            {
                TallenorSkinnedMeshEffect.Create(smr);
                if (id.Contains("bottom") || id.Contains("top") || id.Contains("dress"))
                {
                    TallenorLoad.Instantiate("Particle_suit", smr.transform, TallenorLoad.TransStayOption.Non);
                }
                if (par != string.Empty)
                {
                    GameObject.Instantiate(Resources.Load(par));
                }
                TallenorAudio.PlaySound(TallenorAudioID.Button_Click_07, false);
            });
            int curGold = 0;
            // When the achievement call returns true, the gold value it reports is broadcast on
            // the gold update signal.
            bool goldRet = GameCenterData.Instance.SetFashionDesignerAchievements(id,out curGold);
            if (goldRet)
            {
                mGoldUpdateSignal.Dispatch(curGold,false);
            }
        }

        [Inject]
        public TallenorAssetControl assetControl { get; set; }

        /// <summary>
        /// 查看表情解锁状态，如果表情处于锁定状态，则取消
        /// </summary>
        private void ProcessConflictWithPersonalProp()
        {
            // Returns early when there is no current prop, either prop ID is empty, or the prop's
            // item holder cannot be found. The prop is cleared only when this item's cover layer
            // conflicts with it.
            var propData = gldControl.RoleProfileUnit.CurrPropData;
            if (propData == null || string.IsNullOrEmpty(propData.PropId) || string.IsNullOrEmpty(propData.PropItemId)) { return; }
            var propItemHolder = assetControl.ConfigHolder.GetItemHolder(propData.PropItemId);
            if (propItemHolder == null) { return; }
            if (m_DressItemData.LinkedDressItemHolder.IsCoverLayerConflicted(propItemHolder))
            {
                gldControl.RoleProfileUnit.CurrPropData = null;
            }
        }

        private void UpdateStylingItemContestPlaceChanceState(TallenorLockType lockType)
        {
            // Only RV and IAP locks add a usage state. Every lock type then records
            // ChangeStylingItem and adds 1 to the process bar.
            switch (lockType)
            {
                case TallenorLockType.RV:
                    gldControl.StateUnit.UpdateContestPlaceChanceState(GameGLDContestPlaceChanceType.UsingRV);
                    break;
                case TallenorLockType.IAP:
                    gldControl.StateUnit.UpdateContestPlaceChanceState(GameGLDContestPlaceChanceType.UsingIAP);
                    break;
            }
            gldControl.StateUnit.UpdateContestPlaceChanceState(GameGLDContestPlaceChanceType.ChangeStylingItem);
            TallenorRoot.GetInstance<ProcessBarAddSignal>().Dispatch(1);
        }

        private void InitNewFlag()
        {
            // The flag reflects the state unit's new-reward list; CancelNewFlag removes the ID
            // from that list, so a rebuilt button stays unflagged.
            bool isNew = gldControl.StateUnit.IsNewRewardDressItem(m_DressItemData.id);
            m_NewFlagGo.SetActive(isNew);
        }

        private void CancelNewFlag()
        {
            gldControl.StateUnit.RemoveNewRewardDressItem(m_DressItemData.id);
            m_NewFlagGo.SetActive(false);
        }
    }
}
