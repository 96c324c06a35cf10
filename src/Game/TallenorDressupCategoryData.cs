/*
 * Plain data for one dressup category: its ID, icon and background sprite paths, item prefab path,
 * grid layout and the animation played on selection.
 */
using UnityEngine;

namespace Game
{
    public class TallenorDressupCategoryData
    {
        public string CategoryID;
        public string m_IconNormalPath;
        public string m_IconSelectedPath;
        public string m_BGNormalPath;
        public string m_BGSelectPath;
        public string m_ItemPrefabsPath;
        public GridInfo m_ItemGridInfo;
        public CCAnimationData m_Animation;
    }
}
