/*
 * Supplies the character's next animation on the dressup screen. The constructor takes one standby
 * entry and three pose entries from the injected TallenorDressupData. GetNextAnimData then cycles
 * through a pose, three standby picks and another pose. Pose picks avoid repeating the previous
 * pose. While the shared DressupData category is "accessories" or "shoes", the second pose is
 * replaced by one of the other two.
 */
using strange.extensions.context.api;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    /// <summary>
    /// 动画数据池 堆
    /// </summary>
    public class DressupAnimationData: ISceneAnimationData
    {
        /// <summary>
        /// Standby entries played between poses; it holds one entry, so the standby pick is always
        /// that entry.
        /// </summary>
        private List<CCAnimationData> m_basicData;
        private List<CCAnimationData> m_PoseData;

        private int random_count = 0;

        /// <summary>
        /// Starts at -1 so the first pose draw is never rejected as a repeat.
        /// </summary>
        private int oldIndex = -1;

        public DressupAnimationData()
        {
            m_basicData = new List<CCAnimationData>() { 
                
                ZenmeNia.TallenorRoot.GetInstance<TallenorDressupData>(null).CA_Dressup_Standby,
            };

            m_PoseData = new List<CCAnimationData>() { 
                ZenmeNia.TallenorRoot.GetInstance<TallenorDressupData>(null).CA_Dressup_Pose2,
                ZenmeNia.TallenorRoot.GetInstance<TallenorDressupData>(null).CA_Dressup_Pose3,
                ZenmeNia.TallenorRoot.GetInstance<TallenorDressupData>(null).CA_Dressup_Pose4,
            };
        }

        public CCAnimationData GetNextAnimData()
        {
            int index = 0;
            // Trace from start: random_count is 0, so a pose is returned and the count becomes 3.
            // The next three calls count down 3→2→1→0 and return standby. The fifth call returns a
            // pose again.
            if(random_count<=0)
            {
                random_count = 3;
                index = GetRandomIndex();;
                return m_PoseData[index];
            }
            else
            {
                random_count--;
                index = UnityEngine.Random.Range(0, m_basicData.Count);  
                return m_basicData[index];               
            }

        }

        /// <summary>
        /// Redraws by recursion until the index differs from the last returned pose, then records
        /// it in oldIndex. With three poses, each draw has a two-in-three chance of being accepted.
        /// </summary>
        private int GetRandomIndex()
        {
            int index = UnityEngine.Random.Range(0, m_PoseData.Count);

            if (index != oldIndex)
            {
                if (DressupData.instance.CateGoryID == "accessories" || DressupData.instance.CateGoryID == "shoes")
                {

                    // Index 1 is Pose3. For these categories it is swapped with even odds for 0 or
                    // 2, and redrawn if the swap lands on the previous pose.
                    if (index == 1)
                    {
                        //这里必须至少保证一部分纯展示姿势
                        if (UnityEngine.Random.value > 0.5f)
                            index = 0;
                        else
                            index = 2;
                        // The swapped pose may be the last one, which is then drawn again.
                        if (index == oldIndex)
                            return GetRandomIndex();
                    }
                }

                oldIndex = index;
                return index;
            }
            else
            {
                return GetRandomIndex();
            }
        }
    }
}
