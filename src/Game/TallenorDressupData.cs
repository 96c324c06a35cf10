/*
 * Builds fixed dressup tables when constructed. It maps scene IDs to scene name strings and lists
 * six clothing categories. Each category has icon and button-background paths, the item prefab
 * path, a grid layout from GetGridInfo, and the animation played when one of its items is chosen.
 * The class also owns the shared animation data objects that DressupAnimationData reads through
 * TallenorRoot.GetInstance. Lookups by category ID or scene ID return null when nothing matches.
 */
using strange.extensions.context.api;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 数据存储类
    /// </summary>
    public class TallenorDressupData
    {
        /// <summary>
        /// Category IDs are unique here, so GetCategoryData's first match is the only match.
        /// </summary>
        private List<TallenorDressupCategoryData> m_CategoryList;

        /// <summary>
        /// 场景ID映射
        /// </summary>
        private Dictionary<TallenorSceneID, string> m_SceneIDs;

        /// <summary>
        /// 基本动作
        /// </summary>
        public CCAnimationData CA_Dressup_Standby = new CCAnimationData("standby", string.Empty);
        public CCAnimationData CA_Dressup_Standby2 = new CCAnimationData("photo_standby2", string.Empty);
        /// <summary>
        /// The pose entries pair an animation name with an audio entry from GameAudioData.
        /// DressupAnimationData draws its poses from Pose2 to Pose4.
        /// </summary>
        public CCAnimationData CA_Dressup_Pose2 = new CCAnimationData("photo_02", GameAudioData.player_photo_02);
        public CCAnimationData CA_Dressup_Pose3 = new CCAnimationData("photo_03", GameAudioData.player_photo_03);
        public CCAnimationData CA_Dressup_Pose4 = new CCAnimationData("photo_04", GameAudioData.player_photo_04);
        /// <summary>
        /// Shared by the five clothing categories other than accessories. Because it is one
        /// instance, the UI control's reference comparison treats it as already playing across
        /// those categories.
        /// </summary>
        public CCAnimationData CA_Dressup_dress = new CCAnimationData("dress_clothes", GameAudioData.player_dress_clothes);


        /// <summary>
        /// Builds all tables immediately. GetGridInfo is virtual and runs from here, so an override
        /// in a derived class runs before that class's own constructor body.
        /// </summary>
        public TallenorDressupData()
        {
            InitDressupData();
        }

        private void InitDressupData()
        {
            // Dictionary.Add throws on a duplicate key, so each TallenorSceneID may be added only
            // once.
            m_SceneIDs = new Dictionary<TallenorSceneID, string>();
            m_SceneIDs.Add(TallenorSceneID.DressupDivine, "divine");
            m_SceneIDs.Add(TallenorSceneID.DressupMove, "move");
            m_SceneIDs.Add(TallenorSceneID.DressupParty, "party");
            m_SceneIDs.Add(TallenorSceneID.DressupPetal, "petals");
            m_SceneIDs.Add(TallenorSceneID.DressupSwagger, "swaggers");
            m_SceneIDs.Add(TallenorSceneID.DressupUrban, "urban");

            #region 初始化商品分类数据
            // The order in this list does not decide the on-screen order. The UI control builds
            // category buttons from its own ID list.
            m_CategoryList = new List<TallenorDressupCategoryData>();
            //连衣裙分类
            TallenorDressupCategoryData category = new TallenorDressupCategoryData();
            category.CategoryID                 = "dress";
            category.m_IconNormalPath           = "Sprite/Category/icon_dresses";
            category.m_IconSelectedPath         = "Sprite/Category/icon_dresses";
            category.m_BGNormalPath             = "common_category_btn_normal";
            category.m_BGSelectPath             = "common_category_btn_focus";
            category.m_ItemPrefabsPath          = "prefabs/Dressup_Item";
            category.m_ItemGridInfo             = GetGridInfo(category.CategoryID);
            // Each category gets its grid from GetGridInfo keyed by its ID, and the shared dress
            // animation.
            category.m_Animation                = CA_Dressup_dress;
            m_CategoryList.Add(category);

            //下身分类
            category                            = new TallenorDressupCategoryData();
            category.CategoryID                 = "bottom";
            category.m_IconNormalPath           = "Sprite/Category/icon_bottoms";
            category.m_IconSelectedPath         = "Sprite/Category/icon_bottoms";
            category.m_BGNormalPath             = "common_category_btn_normal";
            category.m_BGSelectPath             = "common_category_btn_focus";
            category.m_ItemPrefabsPath          = "prefabs/Dressup_Item";
            category.m_ItemGridInfo             = GetGridInfo(category.CategoryID);
            category.m_Animation                = CA_Dressup_dress;
            m_CategoryList.Add(category);

            //鞋分类
            category                            = new TallenorDressupCategoryData();
            category.CategoryID                 = "shoes";
            category.m_IconNormalPath           = "Sprite/Category/icon_shoes";
            category.m_IconSelectedPath         = "Sprite/Category/icon_shoes";
            category.m_BGNormalPath             = "common_category_btn_normal";
            category.m_BGSelectPath             = "common_category_btn_focus";
            category.m_ItemPrefabsPath          = "prefabs/Dressup_Item";
            category.m_ItemGridInfo             = GetGridInfo(category.CategoryID);
            category.m_Animation = CA_Dressup_dress;
            m_CategoryList.Add(category);

            //袜子分类
            category                            = new TallenorDressupCategoryData();
            category.CategoryID                 = "sock";
            category.m_IconNormalPath           = "Sprite/Category/icon_socks";
            category.m_IconSelectedPath         = "Sprite/Category/icon_socks";
            category.m_BGNormalPath             = "common_category_btn_normal";
            category.m_BGSelectPath             = "common_category_btn_focus";
            category.m_ItemPrefabsPath          = "prefabs/Dressup_Item";
            category.m_ItemGridInfo             = GetGridInfo(category.CategoryID);
            category.m_Animation                = CA_Dressup_dress;
            m_CategoryList.Add(category);

            //上衣分类
            category                            = new TallenorDressupCategoryData();
            category.CategoryID                 = "top";
            category.m_IconNormalPath           = "Sprite/Category/icon_tops";
            category.m_IconSelectedPath         = "Sprite/Category/icon_tops";
            category.m_BGNormalPath             = "common_category_btn_normal";
            category.m_BGSelectPath             = "common_category_btn_focus";
            category.m_ItemPrefabsPath          = "prefabs/Dressup_Item";
            category.m_ItemGridInfo             = GetGridInfo(category.CategoryID);
            category.m_Animation                = CA_Dressup_dress;
            m_CategoryList.Add(category);

            //配饰分类
            category                            = new TallenorDressupCategoryData();
            category.CategoryID                 = "accessories";
            category.m_IconNormalPath           = "Sprite/Category/icon_accessories";
            category.m_IconSelectedPath         = "Sprite/Category/icon_accessories";
            category.m_BGNormalPath             = "common_category_btn_normal";
            category.m_BGSelectPath             = "common_category_btn_focus";
            category.m_ItemPrefabsPath          = "prefabs/Dressup_Item";
            category.m_ItemGridInfo             = GetGridInfo(category.CategoryID);
            // Accessories use Pose4 as their selection animation instead of the dress animation.
            category.m_Animation                = CA_Dressup_Pose4;
            m_CategoryList.Add(category);
            #endregion

        }

        /// <summary>
        /// Linear search by exact string match; returns null for an unknown ID. The item-click
        /// handler in the UI control uses the result without a null check.
        /// </summary>
        public TallenorDressupCategoryData GetCategoryData(string pCategoryID)
        {
            foreach (var item in m_CategoryList)
            {
                if (item.CategoryID == pCategoryID)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for a scene ID with no entry instead of throwing like the bare indexer
        /// would.
        /// </summary>
        public string GetSceneID(TallenorSceneID pSceneID)
        {
            if (m_SceneIDs.ContainsKey(pSceneID))
            {
                return m_SceneIDs[pSceneID];
            }

            return null;
        }

        /// <summary>
        /// 根据动态加载物体的种类生成Grid信息
        /// </summary>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        virtual protected GridInfo GetGridInfo(string categoryID)
        {
            // A new GridInfo per call, so categories never share one layout object.
            var gridInfo = new GridInfo();
            switch (categoryID)
            {
                default:
                    // The switch only has a default case, so every category gets the same layout.
                    // RectOffset is (left, right, top, bottom), giving 20 px top and bottom
                    // padding, 140×140 cells, a 10 px horizontal overlap and a 30 px vertical gap.
                    gridInfo.padding = new RectOffset(0, 0, 20, 20);
                    gridInfo.cellSize = new Vector2(140, 140);
                    gridInfo.spacing = new Vector2(-10, 30);
                    break;
            }
            return gridInfo;
        }
    }
}
