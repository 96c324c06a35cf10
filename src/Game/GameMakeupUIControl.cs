/*
 * Builds the makeup UI from ITallenorMakeupData: a category scroll filled once and an item scroll
 * rebuilt for each chosen category. Init creates the category buttons and dispatches a click for
 * the first one. The click handler ignores repeats, rebuilds the item list in a coroutine and
 * passes the category to the makeup control. The rebuild blocks touch, slides the old grid away,
 * fills in new buttons and selects the one matching the role's current texture index. ButtonList
 * exposes the current item buttons to other views.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
    public class GameMakeupUIControl : TabTale.GameView
    {
        [Inject]
        public MakeupCategoryClickSignal categoryClickSignal { get; set; }

        [Inject]
        public ITallenorMakeupData MakeupData { get; set; }

        [SerializeField]
        private TallenorScrollControl m_CategoryScroll;

        [SerializeField]
        private TallenorScrollControl m_ItemScroll;

        [SerializeField]
        private MakeupNewControl m_MakeupControl;

        MakeupCategoryButton m_CurCategoryButton;

        List<MakeupItemButton> m_ButtonList = new List<MakeupItemButton>();
        public List<MakeupItemButton> ButtonList { get { return m_ButtonList; } }

        #region Mono

        protected override void AddListeners()
        {
            base.AddListeners();
            categoryClickSignal.AddListener(OnCategoryClick);
        }

        protected override void RemoveListeners()
        {
            categoryClickSignal.RemoveListener(OnCategoryClick);
            base.RemoveListeners();
        }

        #endregion

        public void Init()
        {
            InitCategories();
        }

        

        private IEnumerator UpdateCategoryList()
        {
            TallenorMainController.Instance.TouchEnable = false;
            
            m_CategoryScroll.ScrollRect.enabled = false;
            CCAction.MoveLocalY(m_CategoryScroll.GridGroup.gameObject, -768, 0.3f, LeanTweenType.linear);

            yield return new WaitForSeconds(0.3f);
            m_CategoryScroll.Clear();
            yield return new WaitForEndOfFrame();
            InitCategories();
            yield return new WaitForEndOfFrame();

            m_CategoryScroll.ScrollRect.enabled = true;
            TallenorMainController.Instance.TouchEnable = true;
        }

        private void InitCategories()
        {
            List<TallenorMakeupCategoryData> categoryDataList = MakeupData.GetCategoryList();
            MakeupCategoryButton firstButton = null;
            // Buttons follow the list order, and the first one created is kept so its click can be
            // dispatched after sizing. An empty list creates no buttons and dispatches no click.
            for (int i = 0; i < categoryDataList.Count; ++i)
            {
                MakeupCategoryButton button = MakeupCategoryButton.Create(categoryDataList[i],
                    m_CategoryScroll.GridGroup.transform);

                if (firstButton == null)
                {
                    firstButton = button;
                }
            }

            m_CategoryScroll.InitSize();

            if (firstButton != null)
            {
                categoryClickSignal.Dispatch(firstButton);
            }
        }

        private void OnCategoryClick(MakeupCategoryButton pButton)
        {
            // The comparison is by reference, so clicking the active category again rebuilds
            // nothing.
            if (m_CurCategoryButton == pButton)
            {
                return;
            }

            m_CurCategoryButton = pButton;

            StartCoroutine(UpdateItemList(pButton.CategoryData));

            // StartCoroutine runs UpdateItemList only up to its first wait, so this call happens
            // while the old grid is still sliding away.
            m_MakeupControl.SetCategoryData(pButton.CategoryData);
        }

        private IEnumerator UpdateItemList(TallenorMakeupCategoryData data)
        {
            // Touch and scrolling stay off for the whole rebuild and are turned back on only at
            // its end.
            TallenorMainController.Instance.TouchEnable = false;

            m_ItemScroll.ScrollRect.enabled = false;
            CCAction.MoveLocalY(m_ItemScroll.GridGroup.gameObject, -768, 0.3f, LeanTweenType.linear);

            // The wait equals the 0.3 s slide, so the grid is cleared only after it has moved off.
            // The end-of-frame waits let the cleared and new children settle before scrolling is
            // re-enabled.
            yield return new WaitForSeconds(0.3f);
            m_ItemScroll.Clear();
            yield return new WaitForEndOfFrame();
            InitCategoryItems(data.Category);
            yield return new WaitForEndOfFrame();
            
            m_ItemScroll.ScrollRect.enabled = true;
            TallenorMainController.Instance.TouchEnable = true;
        }

        
        private void InitCategoryItems(TallenorMakeupCategory category)
        {
            m_ItemScroll.GridGroup.SetInfo(GameMakeupFaceData.GetGridInfo(category));

            List<TallenorMakeupItemData> itemDataList = MakeupData.GetItemList(category);
            string prefabPath = MakeupData.GetCategoryData(category).m_ItemPrefabsPath;

            // The item whose m_Index equals the role's stored texture index for this category is
            // passed to the makeup control as selected, and every other item is marked unselected.
            // If no item matches, none is selected.
            int textureIndex = MakeupRoleData.Instance.GetTextureIndex(category);

            m_ButtonList.Clear();

            if (itemDataList != null )
            {
                for (int i = 0; i < itemDataList.Count; ++i)
                {
                    TallenorMakeupItemData data = itemDataList[i];
                    MakeupItemButton button =
                    MakeupItemButton.Create(prefabPath, m_ItemScroll.GridGroup.transform);
                    button.InitInfo(data);
                    m_ButtonList.Add(button);
                    if (data.m_Index == textureIndex)
                    {
                        m_MakeupControl.SetSelectButton(button);
                    }
                    else
                    {
                        button.SetUnselected();
                    }
                }
            }

            // The clear button is created after the items, so it comes after them in the grid, and
            // it is added even when the item list is null.
            MakeupClearButton clearButton = MakeupClearButton.CreateClearButton(m_ItemScroll.GridGroup.transform);
            clearButton.SetData(category);

            m_ItemScroll.InitSize();
            m_ItemScroll.SetGridEnable(true);
        }

        public MakeupItemButton GetItemButton(TallenorMakeupCategory category, int textureIndex)
        {
            // Returns null when the requested category isn't the one on screen or when no current
            // button has that index. With duplicate indices, the first button in creation order is
            // returned.
            if (m_CurCategoryButton.CategoryData.Category != category)
            {
                return null;
            }

            foreach (MakeupItemButton button in m_ButtonList)
            {
                if (button.MakeupItemData.m_Index == textureIndex)
                {
                    return button;
                }
            }

            return null;
        }
    }
}
