/*
 * Drives one makeup item tile in a scrollable list. The tile is spawned from a prefab, filled with
 * item data, and then used as a brush the player drags onto the face. InitInfo stores the data and
 * builds the GameObject name, the icons and a lock and price record. That record feeds the child
 * GameButtonStateControl, whose release callback routes back to OnClick. Clicks and drag starts on
 * an item that is not yet purchased go to the state control instead. During a drag the paint
 * point's screen position is broadcast on each move, and drag ends and some clicks update
 * contest-place chance flags and a progress bar.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using ZenmeNia;

namespace Game
{
    public class MakeupItemButton : TallenorScrollDragButton
    {
        [SerializeField]
        private UnityEngine.UI.Image[] m_Icons;

        [SerializeField]
        private GameObject m_Selected;

        /// <summary>
        /// Scale of m_DragTrans captured in Start and restored in OnMoveBackFinish, so the tile
        /// returns to its resting size after a drag.
        /// </summary>
        private Vector3 m_TargetScale;
        /// <summary>
        /// Set only as a side effect of GetButtonStateData. OnClick and OnCCDragEnd read it, so it
        /// keeps the enum default until InitStatusControl has run with a state control present.
        /// </summary>
        public TallenorLockType m_LockType;


        protected GameButtonStateControl m_StateControl;
        protected ZenmeNia.TallenorMakeupItemData m_ItemData;

        /// <summary>
        /// Point whose screen position is sent with each paint signal during a drag.
        /// </summary>
        [SerializeField]
        protected Transform m_PaintTrans;
        /// <summary>
        /// Pose the brush takes when a drag starts.
        /// </summary>
        [SerializeField]
        protected Transform m_MoveTrans;
        /// <summary>
        /// Pose the brush returns to once the move-back finishes.
        /// </summary>
        [SerializeField]
        protected Transform m_NormalTrans;

        [SerializeField]
        private Transform m_DragBrush;

        private Vector3 m_StartEulerAngles;

        [Inject]
        public TallenorDressStateModel dressStateModel { get; set; }
        [Inject]
        public MakeupItemClickSignal makeupItemClickSignal { get; set; }
        [Inject]
        public GameGlobalData gameGlobalData { get; set; }
        [Inject]
        public GameGLDControl gldControl { get; set; }

        public TallenorMakeupItemData MakeupItemData
        {
            get{ return m_ItemData; }
        }

        protected override void Start()
        {
            base.Start();
            m_TargetScale = m_DragTrans.localScale;
        }

        public static MakeupItemButton Create(string prefabsPath, UnityEngine.Transform parent)
        {
            // The returned button still needs InitInfo before its name, icons and lock state are
            // set.
            return TallenorLoad.Instantiate<MakeupItemButton>(
                prefabsPath,
                parent,
                TallenorLoad.TransStayOption.Non
            );
        }

        public void InitInfo(TallenorMakeupItemData data)
        {
            // Data must be set before Init, which reads it for the name, the icons and the lock
            // record.
            m_ItemData = data;
            Init();
        }

        protected virtual void Init()
        {
            // Example: Category Eyebrow with m_Index 4 gives "Eyebrow_005". The name is set first
            // because GetButtonStateData reuses it as itemId and inside flurryKey.
            name = string.Format(m_ItemData.Category.ToString() + "_{0:D3}", (m_ItemData.m_Index + 1));
            // Assumes m_IconPaths has at least as many entries as m_Icons. Each icon slot takes
            // the path at the same index.
            for(int i = 0; i < m_Icons.Length; i++)
            {
                TallenorSprite.SetSprite(m_Icons[i], m_ItemData.m_IconPaths[i], false);
            }
            InitStatusControl();
        }

        protected void InitStatusControl()
        {
            // Looked up once and cached, so later calls reuse the same component.
            if(m_StateControl == null)
            {
                m_StateControl = GetComponentInChildren<GameButtonStateControl>();
            }
            if(m_StateControl == null)
            {
                // Without a state control, no lock record is built and m_LockType stays unset.
                // OnClick and OnStartDarg then skip the purchase check.
                return;
            }

            var data = GetButtonStateData();
            m_StateControl.InitState(data, dressStateModel);
            // Releasing the button reaches OnClick through the state control.
            m_StateControl.OnReleased = OnClick;
        }

        [Inject]
        public TallenorGlobalRecordModel globalRecordModel { get; set; }
        private TallenorLockableItemData GetButtonStateData()
        {
            // The row is m_Index % 3 and the column is (m_Index / 3) % 3, so prices repeat every
            // nine items. Example: m_Index 4 gives row 1, column 1, price 100, and m_Index 0 gives
            // row 0, column 0, price 80.
            List<int[]> priceList = new List<int[]> { new[] { 80, 60, 100 }, new[] { 60, 100, 80 }, new[] { 100, 80, 60 } };
            var data = new TallenorLockableItemData();
            var priceIndex1 = m_ItemData.m_Index % 3;
            var priceIndex2 = (m_ItemData.m_Index / 3) % 3;

            // All three branches fill the same fields. They differ in store product id, where
            // Test_A uses AllItems_A, and in lock type, which Test_B always leaves as Non while
            // the others derive it from priceIndex1.
            switch (globalRecordModel.CurGPType)
            {
                case GPType.Test_A:
                    data.itemId = name;
                    data.storeProductId = TallenorStoreID.AllItems_A;
                    data.price = priceList[priceIndex1][priceIndex2];

                    // Lock type follows the price row: Non when m_Index % 3 is 0, RV when it is 1,
                    // IAP when it is 2. For example, m_Index 4 is RV.
                    switch (priceIndex1)
                    {
                        case 0:
                            data.lockType = ZenmeNia.TallenorLockType.Non;
                            break;
                        case 1:
                            data.lockType = ZenmeNia.TallenorLockType.RV;
                            break;
                        default:
                            data.lockType = ZenmeNia.TallenorLockType.IAP;
                            break;
                    }

                    // The first item (m_Index 0) of Eyebrow, Eyecolor and Eyelash gets price 0 in
                    // place of the table value; its lock type is left as set above.
                    if (m_ItemData.Category == TallenorMakeupCategory.Eyebrow
                        || m_ItemData.Category == TallenorMakeupCategory.Eyecolor
                        || m_ItemData.Category == TallenorMakeupCategory.Eyelash)
                    {
                        if (m_ItemData.m_Index == 0)
                        {
                            data.price = 0;
                        }
                    }

                    // Joins the current scene's name from GameGlobalData with the item name, e.g.
                    // "<scene>_Eyebrow_005".
                    data.flurryKey = string.Format("{0}_{1}",
                        GameGlobalData.GetFlurrySceneName(gameGlobalData.CurSceneID),
                        data.itemId);

                    // Cached so later click and drag-end handling can report the item's lock type.
                    m_LockType = data.lockType;
                    return data;
                case GPType.Test_B:

                    data.itemId = name;
                    data.storeProductId = TallenorStoreID.AllItems;
                    data.price = priceList[priceIndex1][priceIndex2];
                    data.lockType = ZenmeNia.TallenorLockType.Non;

                    if (m_ItemData.Category == TallenorMakeupCategory.Eyebrow
                        || m_ItemData.Category == TallenorMakeupCategory.Eyecolor
                        || m_ItemData.Category == TallenorMakeupCategory.Eyelash)
                    {
                        if (m_ItemData.m_Index == 0)
                        {
                            data.price = 0;
                        }
                    }

                    data.flurryKey = string.Format("{0}_{1}",
                        GameGlobalData.GetFlurrySceneName(gameGlobalData.CurSceneID),
                        data.itemId);

                    m_LockType = data.lockType;
                    return data;
                default:
                    data.itemId = name;
                    data.storeProductId = TallenorStoreID.AllItems;
                    data.price = priceList[priceIndex1][priceIndex2];

                    switch (priceIndex1)
                    {
                        case 0:
                            data.lockType = ZenmeNia.TallenorLockType.Non;
                            break;
                        case 1:
                            data.lockType = ZenmeNia.TallenorLockType.RV;
                            break;
                        default:
                            data.lockType = ZenmeNia.TallenorLockType.IAP;
                            break;
                    }

                    if (m_ItemData.Category == TallenorMakeupCategory.Eyebrow
                        || m_ItemData.Category == TallenorMakeupCategory.Eyecolor
                        || m_ItemData.Category == TallenorMakeupCategory.Eyelash)
                    {
                        if (m_ItemData.m_Index == 0)
                        {
                            data.price = 0;
                        }
                    }

                    data.flurryKey = string.Format("{0}_{1}",
                        GameGlobalData.GetFlurrySceneName(gameGlobalData.CurSceneID),
                        data.itemId);

                    m_LockType = data.lockType;
                    return data;
            }

        }

        [Inject]
        public MakeupItemDragStartSignal m_DragStartSignal { get; set; }
        [Inject]
        public ZenmeNia.TallenorMakeupPaintSignal makeupPaintSignal { get; set; }
        [Inject]
        public ZenmeNia.TallenorMakeupPaintEndSignal makeupPaintEndSignal { get; set; }
        protected override void OnClick()
        {
            base.OnClick();
            // An unpurchased item is handed to Work on the state control and nothing else happens.
            if (m_StateControl != null && !m_StateControl.IsPurchased)
            {
                m_StateControl.Work();
                return;
            }

            // A purchased Eyebrow or Eyecolor item announces itself through makeupItemClickSignal
            // and counts as a styling change. For other categories a click does nothing here, and
            // they act only through dragging.
            if (MakeupItemData.Category == TallenorMakeupCategory.Eyebrow
                || MakeupItemData.Category == TallenorMakeupCategory.Eyecolor)
            {
                makeupItemClickSignal.Dispatch(this);
                UpdateStylingItemContestPlaceChanceState(m_LockType);
            }
        }

        protected override void OnStartDarg()
        {
            if (m_StateControl != null && !m_StateControl.IsPurchased)
            {
                m_StateControl.Work();
                // Ends the drag at once. This still dispatches the paint-end signal and runs
                // UpdateStylingItemContestPlaceChanceState, with eventData null.
                OnCCDragEnd(null);
                return;
            }

            base.OnStartDarg();
            m_DragStartSignal.Dispatch(this);
            // The brush snaps to the m_MoveTrans pose for painting; OnMoveBackFinish restores the
            // normal pose.
            m_DragBrush.transform.localPosition = m_MoveTrans.localPosition;
            m_DragBrush.transform.localEulerAngles = m_MoveTrans.localEulerAngles;
        }

        protected override void OnCCDragMove(PointerEventData eventData)
        {
            base.OnCCDragMove(eventData);
            // Paints only while a drag is active and the move type equals the default drag type,
            // so other move types of the base class send no paint positions.
            if (!m_InDrag) return;
            if (m_DefaultDragType != CurMoveType) return;
            // The paint point is converted to screen space with the UI camera. The category tells
            // listeners which makeup to apply.
            Vector3 pos = TallenorMainController.UICamera.WorldToScreenPoint(m_PaintTrans.position);
            makeupPaintSignal.Dispatch(pos, m_ItemData.Category);
        }

        protected override void OnCCDragEnd(PointerEventData eventData)
        {
            base.OnCCDragEnd(eventData);
            // Runs on every drag end, including one cut short for an unpurchased item.
            makeupPaintEndSignal.Dispatch(m_ItemData.Category);
            UpdateStylingItemContestPlaceChanceState(m_LockType);
        }

        protected override void OnMoveBackFinish()
        {
            base.OnMoveBackFinish();
            m_DragBrush.transform.localPosition = m_NormalTrans.localPosition;
            m_DragBrush.transform.localEulerAngles = m_NormalTrans.localEulerAngles;
            m_DragTrans.localScale = m_TargetScale;
        }

		public void SetSelected()
		{
            // Tiles without a selection marker ignore selection changes.
            if(m_Selected == null)
            {
                return;
            }
            m_Selected.gameObject.SetActive(true);
		}

		public void SetUnselected()
		{
			if(m_Selected == null)
			{
				return;
			}
			m_Selected.gameObject.SetActive(false);
		}

        #region ContestPlace LinkLevelMilestone

        /// <summary>
        /// RV and IAP lock types also set their matching usage flag, while Non sets only
        /// ChangeStylingItem. Every call adds 1 through ProcessBarAddSignal, so repeated drags or
        /// clicks keep adding to the bar.
        /// </summary>
        private void UpdateStylingItemContestPlaceChanceState(TallenorLockType lockType)
        {
            switch (lockType)
            {
                case TallenorLockType.RV:
                    gldControl.StateUnit.UpdateContestPlaceChanceState(GameGLDContestPlaceChanceType.UsingRV, true);
                    break;
                case TallenorLockType.IAP:
                    gldControl.StateUnit.UpdateContestPlaceChanceState(GameGLDContestPlaceChanceType.UsingIAP, true);
                    break;
            }

            gldControl.StateUnit.UpdateContestPlaceChanceState(GameGLDContestPlaceChanceType.ChangeStylingItem, true);
            TallenorRoot.GetInstance<ProcessBarAddSignal>().Dispatch(1);
        }

        #endregion
    }
}
