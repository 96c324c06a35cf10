/*
 * Drives the dressup screen's category and item scroll lists. Init creates one category button per
 * ID from GetCategoryList and dispatches a click for the first, so the item list starts filled. A
 * category click stores the ID in DressupData.instance, where DressupAnimationData reads it. It
 * then runs UpdateItemList, which blocks touch, slides the item grid away, clears it, builds one
 * item button per holder of that category and restores input. Each item click plays either the
 * dislike animation or the category's own animation on the current role.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;
using strange.extensions.context.api;
using TabTale;

namespace Game
{
    /// <summary>
    /// 试衣场景UI显示控制类
    /// </summary>
    public class TallenorDressupUIControl : GameView
    {
        [Inject]
        public TallenorDressupData dressupData { get; set; }

        [Inject]
        public TallenorDressupCategoryBtnClickSignal dressupCategoryBtnClickSignal { get; set; }

        [Inject]
        public TallenorDressupItemBtnClickSignal itemBtnClickSignal { get; set; }

        [Inject]
        public GameDressupCategoryBtnLoadFinishSignal dressupCategoryBtnLoadFinishSignal { get; set; }

        [Inject]
        public TallenorRoleControl roleControl { get; set; }

        [SerializeField]
        private TallenorScrollControl m_CategoryScroll;

        [SerializeField]
        private TallenorScrollControl m_ItemScroll;

        /// <summary>
        /// Holds the buttons of the shown category only; emptied before each rebuild.
        /// </summary>
        private List<TallenorDressupItemButton> m_ButtonList = new List<TallenorDressupItemButton>();

        /// <summary>
        /// Category ID to item holders, taken from the scene holder in InitCategories.
        /// InitCategoryItems uses the indexer, so an ID missing from it throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, List<TallenorRoleDressItemHolder>> m_CategoryItemDic;

        /// <summary>
        /// Replaced with a new object on every item click.
        /// </summary>
        public CCAnimationData CA_Dressup_nolike;

        private GameDressupSceneManage DressManager;

        protected override void AddListeners()
        {
            base.AddListeners();
            dressupCategoryBtnClickSignal.AddListener(OnDressupCategoryBtnClick);
            itemBtnClickSignal.AddListener(OnDressupItemBtnClick);
        }

        protected override void RemoveListeners()
        {
            dressupCategoryBtnClickSignal.RemoveListener(OnDressupCategoryBtnClick);
            itemBtnClickSignal.RemoveListener(OnDressupItemBtnClick);
            base.RemoveListeners();
        }

        public void Init(string sceneID)
        {
            InitCategories(sceneID);
        }

        /// <summary>
        /// sceneID selects the scene holder's items, but GetCategoryList returns the same IDs for
        /// every scene.
        /// </summary>
        private void InitCategories(string sceneID)
        {
            TallenorRoleDressSceneHolder sceneHolder = roleControl.CurRole.Dress.GetDressSceneHolder(sceneID);
            m_CategoryItemDic = sceneHolder.CategoryItemHolderDic;

            string[] categoryList = GetCategoryList(sceneID);

            TallenorDressupCategoryButton firstBtn = null;
            for (int i = 0; i < categoryList.Length; i++)
            {
                TallenorDressupCategoryButton button = TallenorDressupCategoryButton.Create(categoryList[i], m_CategoryScroll.GridGroup.transform);
                if (firstBtn == null)
                {
                    firstBtn = button;
                }
            }
            m_CategoryScroll.GridGroup.spacing = new Vector2(0, 20);
            m_CategoryScroll.InitSize();
            if (firstBtn != null)
            {
                // Goes through the signal listener, so the first category ("dress") loads its
                // items as if clicked. An empty ID list dispatches nothing.
                dressupCategoryBtnClickSignal.Dispatch(firstBtn);
            }
        }

        /// <summary>
        /// Same order for every scene; each ID must exist both in TallenorDressupData and in the
        /// scene's item dictionary.
        /// </summary>
        private string[] GetCategoryList(string sceneID)
        {
            return new List<string>() { "dress", "top", "bottom", "sock", "shoes", "accessories" }.ToArray();
        }

        private void OnDressupCategoryBtnClick(TallenorDressupCategoryButton pBtn)
        {
            // Set before the item list is rebuilt so the pose selection in DressupAnimationData
            // sees the new category.
            DressupData.instance.CateGoryID = pBtn.DressupCategoryData.CategoryID;
            StartCoroutine(UpdateItemList(pBtn.DressupCategoryData));
        }

        /// <summary>
        /// 创建物品栏中的物品信息 平滑地切换清空和添加，切换过程有delay
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private IEnumerator UpdateItemList(TallenorDressupCategoryData data)
        {
            // Touch and scrolling stay off for at least 0.5 s plus two frames, until the end of
            // this coroutine.
            TallenorMainController.Instance.TouchEnable = false;
            m_ItemScroll.ScrollRect.enabled = false;
            RectTransform rectTrans = m_ItemScroll.GridGroup.GetComponent<RectTransform>();
            // Slides the grid to local Y −1536 over 0.5 s; the following wait matches that
            // duration so clearing starts after the slide.
            CCAction.MoveLocalY(m_ItemScroll.GridGroup.gameObject,-1536, 0.5f, LeanTweenType.linear);
            yield return new WaitForSeconds(0.5f);
            
            m_ItemScroll.Clear();
            // One frame passes between clearing the grid and building the new buttons.
            yield return new WaitForEndOfFrame();
            InitCategoryItems(data);
            yield return new WaitForEndOfFrame();
            m_ItemScroll.ScrollRect.enabled = true;
            TallenorMainController.Instance.TouchEnable = true;
            dressupCategoryBtnLoadFinishSignal.Dispatch(data);
        }

        /// <summary>
        /// 初始化id所指向分类下的item item为相同model而材质不同的物体
        /// </summary>
        /// <param name="data"></param>
        private void InitCategoryItems(TallenorDressupCategoryData data)
        {
            m_ItemScroll.GridGroup.SetInfo(data.m_ItemGridInfo);
            // A null list leaves the grid empty but still resizes and enables it.
            List<TallenorRoleDressItemHolder> itemDataList = m_CategoryItemDic[data.CategoryID];
            m_ButtonList.Clear();
            if (itemDataList != null)
            {
                for (int i = 0; i < itemDataList.Count; i++)
                {
                    TallenorDressupItemButton button = TallenorDressupItemButton.Create(data.m_ItemPrefabsPath, itemDataList[i], m_ItemScroll.GridGroup.transform);
                    m_ButtonList.Add(button);
                }
            }
            m_ItemScroll.InitSize();
            m_ItemScroll.SetGridEnable(true);
        }

        /// <summary>
        /// 初始化动态创建的物品的物品信息,延迟循环创建
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private IEnumerator delayLoad(TallenorDressupCategoryData data)
        {
            // Same build as InitCategoryItems but spreads creation over frames: each button waits
            // one frame before joining m_ButtonList. It ends by restoring scrolling and touch
            // itself.
            m_ItemScroll.GridGroup.SetInfo(data.m_ItemGridInfo);
            List<TallenorRoleDressItemHolder> itemDataList = m_CategoryItemDic[data.CategoryID];
            m_ButtonList.Clear();
            if (itemDataList != null)
            {
                for (int i = 0; i < itemDataList.Count; i++)
                {
                    TallenorDressupItemButton button = TallenorDressupItemButton.Create(data.m_ItemPrefabsPath, itemDataList[i], m_ItemScroll.GridGroup.transform);
                    yield return new WaitForEndOfFrame();
                    m_ButtonList.Add(button);
                }
            }
            m_ItemScroll.InitSize();
            m_ItemScroll.SetGridEnable(true);
            yield return new WaitForEndOfFrame();
            m_ItemScroll.ScrollRect.enabled = true;
            TallenorMainController.Instance.TouchEnable = true;
        }

        /// <summary>
        /// 物品栏物品被点击之后触发 播放动作
        /// </summary>
        /// <param name="button">Button.</param>
        private void OnDressupItemBtnClick(TallenorDressupItemButton button)
        {
            // The ID must match a TallenorDressupData category. Otherwise GetCategoryData returns
            // null and reading m_Animation throws.
            string categoryID = button.DressupItemData.LinkedDressItemHolder.ParentHolder.id;

            DressManager = gameObject.GetComponent<GameDressupSceneManage>();

            CA_Dressup_nolike = new CCAnimationData("dress_nolike", GameAudioData.player_dress_nolike);
            //不喜欢动作导致动作可能播放异常
            CCAnimationData animData = dressupData.GetCategoryData(categoryID).m_Animation;

            // 35% of clicks play the dislike animation, skipped if it is already running by name.
            // The rest play the category animation.
            if (UnityEngine.Random.value < 0.35f)
            {
                if ("dress_nolike" != DressManager.CurRole.Animation.CurrAnimData.AnimName)
                {
                    DressManager.CurRole.Animation.Play(CA_Dressup_nolike);
                }
            }
            else
            {
                // Compared by reference. Category animations are shared instances in dressupData,
                // so clicking two tops in a row does not restart dress_clothes.
                if (animData != DressManager.CurRole.Animation.CurrAnimData)
                {
                    DressManager.CurRole.Animation.Play(animData);
                }
            }
        }
    }
}
