/*
 * Chooses the cover page's next animation clip. Each GetNextAnimData call counts down random_count
 * and returns the standby clip until the count runs out, then returns the pose clip and resets the
 * count. Both lists are filled only in the constructor with one clip each, so Random.Range(0, 1)
 * returns index 0 every time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class CoverPageAnimationData : ISceneAnimationData
    {
        private List<CCAnimationData> m_basicData;
        private List<CCAnimationData> m_PoseData;
        public CCAnimationData CA_CoverPage_Standby = new CCAnimationData("cover_l_standby", string.Empty, WrapMode.Once);
        public CCAnimationData CA_CoverPage_Pose = new CCAnimationData("cover_l", string.Empty, WrapMode.Once);
        /// <summary>
        /// Starting at 1, calls return standby, then pose, then two standby and one pose over and
        /// over, because each pose resets the count to 2.
        /// </summary>
        private int random_count = 1;
        private int oldIndex = -1;

        public CoverPageAnimationData()
        {
            m_basicData = new List<CCAnimationData> { CA_CoverPage_Standby };
            m_PoseData = new List<CCAnimationData> { CA_CoverPage_Pose };
        }

        public CCAnimationData GetNextAnimData()
        {
            if (random_count <= 0)
            {
                random_count = 2;
                var index = getRandomIndex();
                return m_PoseData[index];
            }
            else
            {
                random_count--;
                var index = Random.Range(0, m_basicData.Count);
                return m_basicData[index];
            }
        }

        private int getRandomIndex()
        {
            return Random.Range(0, m_PoseData.Count);
        }
    }
}
