/*
 * Hands out the narrator's animations in order, one per call, and repeats the last one once it is
 * reached.
 */
namespace Game
{
    /// <summary>
    /// The narrator's animations: she enters talking, then stays idle.
    /// </summary>
    public class AsideAnimationData : ISceneAnimationData
    {
        private int m_Index;

        private static readonly CCAnimationData[] s_AnimDatas =
        {
            new CCAnimationData("aside_talk"),
            new CCAnimationData("aside_idle"),
        };

        public CCAnimationData GetNextAnimData()
        {
            var animData = s_AnimDatas[m_Index];
            // The index stops at the last entry, so calls give talk, idle, idle and so on, never
            // wrapping back to talk.
            m_Index = System.Math.Min(m_Index + 1, s_AnimDatas.Length - 1);
            return animData;
        }
    }
}
