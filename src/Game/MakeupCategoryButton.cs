/*
 * Builds one makeup category button from a prefab and makes a row of such buttons behave as a
 * single-choice group. Create instantiates the prefab and calls InitInfo, which names the object
 * after the category, draws its icon and sets up the child state control with lock data chosen by
 * the current GP type. Taps reach OnClick through that control's OnReleased: a category that is
 * not purchased hands off to the control's Work, and a purchased one dispatches the shared click
 * signal. Every button listens to that signal, selects itself only when the dispatched button has
 * the same category, and then redraws its icon and background.
 */
using ZenmeNia;
using Game;
using strange.extensions.injector.api;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class MakeupCategoryButton : TallenorScrollDragButton
    {
        [Inject]
        public MakeupCategoryClickSignal makeupCategoryBtnClick { get; set; }

        [Inject]
        public TallenorGlobalRecordModel globalRecordModel { get; set; }

        [Inject]
        public TallenorDressStateModel dressStateModel { get; set; }

        /// <summary>
        /// Resource path of the prefab that Create instantiates.
        /// </summary>
        private const string DefaultMakeupCategoryPath = "prefabs/Makeup_Category";
        private TallenorMakeupCategoryData m_CategoryData;
        /// <summary>
        /// True only for a button whose category matches the last dispatched click; ChangeStatus
        /// uses it to swap sprites, and it blocks both touch and clicks.
        /// </summary>
        private bool m_IsSelect;
        [SerializeField]
        private Image m_CategoryIcon;
        [SerializeField]
        private Image m_CategoryBG;
        private GameButtonStateControl m_ButtonStateControl;

        protected override void AddListeners()
        {
            base.AddListeners();
            // Subscribes after the base listeners, and RemoveListeners undoes the two steps in
            // reverse order.
            this.makeupCategoryBtnClick.AddListener(this.OnMakeupCategoryBtnClick);
        }

        protected override void RemoveListeners()
        {
            this.makeupCategoryBtnClick.RemoveListener(this.OnMakeupCategoryBtnClick);
            base.RemoveListeners();
        }

        private void InitInfo(TallenorMakeupCategoryData data)
        {
            m_CategoryData = data;
            // The enum name becomes both the object name and the itemId of the lock data below;
            // for example, Lipstick gives itemId "Lipstick".
            this.name = m_CategoryData.Category.ToString();
            TallenorSprite.SetSprite(m_CategoryIcon, m_CategoryData.m_IconNormalPath);
            // m_IsSelect is still false at this point, so this draws the normal icon and
            // background.
            this.ChangeStatus();

            TallenorLockableItemData itemData = new TallenorLockableItemData();

            // Only the product id and lockType differ between branches; price is 0 in every
            // branch, and each branch wires the child state control the same way.
            switch(globalRecordModel.CurGPType){
                case GPType.Test_A:
		            itemData.itemId = name;
		            itemData.storeProductId = TallenorStoreID.AllItems_A;
		            itemData.price = 0;
		            itemData.lockType = TallenorLockType.Non;
		            m_ButtonStateControl = GetComponentInChildren<GameButtonStateControl>();
		            m_ButtonStateControl.InitState(itemData, dressStateModel);
		            // Taps are routed through the state control, so OnClick runs on its release.
		            m_ButtonStateControl.OnReleased = this.OnClick;
		            break;
		
	            case GPType.Test_B:
		            itemData.itemId = name;
		            itemData.storeProductId = TallenorStoreID.FullVersion_B;
		            itemData.price = 0;
        	
		            // Under Test_B these four categories are locked with RV, and every other
		            // category stays unlocked.
		            if(m_CategoryData.Category == TallenorMakeupCategory.Eyeline ||
			            m_CategoryData.Category == TallenorMakeupCategory.Eyecolor ||
			            m_CategoryData.Category == TallenorMakeupCategory.Lipgloss ||
			            m_CategoryData.Category == TallenorMakeupCategory.Lipstick)
                    {
			            itemData.lockType = TallenorLockType.RV;
		            }
		            else
		            {
			            itemData.lockType = TallenorLockType.Non;
		            }
        		
		            m_ButtonStateControl = GetComponentInChildren<GameButtonStateControl>();
		            m_ButtonStateControl.InitState(itemData, dressStateModel);
		            m_ButtonStateControl.OnReleased = this.OnClick;
		            break;
		
	            default:
		            itemData.itemId = name;
		            itemData.storeProductId = TallenorStoreID.AllItems;
		            itemData.price = 0;
		            itemData.lockType = TallenorLockType.Non;
		            m_ButtonStateControl = GetComponentInChildren<GameButtonStateControl>();
		            m_ButtonStateControl.InitState(itemData, dressStateModel);
		            m_ButtonStateControl.OnReleased = this.OnClick;
		            break;
	        }
        }

        public static MakeupCategoryButton Create(TallenorMakeupCategoryData data, Transform parent)
        {
            // The prefab must carry this component, and InitInfo has to run before the button is
            // used because CategoryData and the state control are set there.
            var btn = TallenorLoad.Instantiate<MakeupCategoryButton>(DefaultMakeupCategoryPath, parent);
            btn.InitInfo(data);
            return btn;
        }

        public TallenorMakeupCategoryData CategoryData
        {
            get
            {
                return m_CategoryData;
            }
        }

        private void OnMakeupCategoryBtnClick(MakeupCategoryButton pBtn)
        {
            // Matching is by category rather than by instance, so every listening button with the
            // same category becomes selected and all others are deselected.
            if (pBtn.CategoryData.Category == CategoryData.Category)
            {
                this.m_IsSelect = true;
            }
            else
            {
                this.m_IsSelect = false;
            }
            this.ChangeStatus();
        }

        private void ChangeStatus()
        {
            if (m_IsSelect)
            {
                TallenorSprite.SetSprite(m_CategoryIcon, m_CategoryData.m_IconSelectedPath);
                TallenorSprite.SetSprite(m_CategoryBG, "common_category_btn_focus");
            }
            else
            {
                TallenorSprite.SetSprite(m_CategoryIcon, m_CategoryData.m_IconNormalPath);
                TallenorSprite.SetSprite(m_CategoryBG, "common_category_btn_normal");
            }
        }

        protected override bool IsTouchEnabled
        {
            get
            {
                // A button that is being dragged or is already selected ignores touches, so
                // re-tapping the current category does nothing.
                if (m_InDrag || m_IsSelect)
                {
                    return false;
                }
                return base.IsTouchEnabled;
            }
        }

        protected override void OnClick()
        {
            if (m_IsSelect)
            {
                return;
            }
            // A locked category passes the tap to the state control and leaves the selection
            // unchanged.
            if(!m_ButtonStateControl.IsPurchased){
                m_ButtonStateControl.Work();
                return;
            }
            // Selection moves only once the category is purchased; every listening button updates
            // in OnMakeupCategoryBtnClick.
            this.makeupCategoryBtnClick.Dispatch(this);
        }
    }
}
