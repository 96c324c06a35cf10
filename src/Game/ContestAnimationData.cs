using System.Collections.Generic;
using System.Linq;

namespace Game
{
    /// <summary>
    /// The contest role's poses (states of "ContestAnimator"). Waiting for a stage it stands by and
    /// now and then strikes a ready pose. On the catwalk every pose is a picture pose: in the Phone
    /// phase one holding a phone (its index is the phone prop's animation), else one without; once
    /// the photos are done the phone poses stop. The rivals of the photo factory (NPC) strike any
    /// picture pose.
    /// </summary>
    public class ContestAnimationData : ISceneAnimationData
    {
        public enum AnimationType
        {
            ReadyUI,
            Game,
            NPC,
        }

        public enum GameAnimationPhase
        {
            Normal,
            Phone,
            NoPhone,
        }

        private static readonly CCAnimationData s_Standby = new CCAnimationData("contest_standby");
        private static readonly CCAnimationData[] s_ReadyPoses = { new CCAnimationData("contest_ready01"), new CCAnimationData("contest_ready02") };
        private static readonly CCAnimationData[] s_PicPoses =
        {
            new CCAnimationData("photo_pose01"), new CCAnimationData("photo_pose02"), new CCAnimationData("photo_pose03"), new CCAnimationData("photo_pose04"),
        };
        private static readonly CCAnimationData[] s_PhonePoses = { new CCAnimationData("photo_phone01"), new CCAnimationData("photo_phone02") };
        private static readonly List<CCAnimationData> s_NPCPoses = s_PicPoses.Concat(s_PhonePoses).ToList();

        private readonly AnimationType m_Type;
        private int m_Count;

        public CCAnimationData loser = new CCAnimationData("contest_loser");
        public GameAnimationPhase gamePhase = GameAnimationPhase.Normal;
        public bool isFinish;

        public ContestAnimationData(AnimationType type)
        {
            m_Type = type;
        }

        public CCAnimationData GetNextAnimData()
        {
            switch (m_Type)
            {
                case AnimationType.ReadyUI:
                    return m_Count++ % 3 < 2 ? s_Standby : s_ReadyPoses.GetRandomItem();
                case AnimationType.Game:
                    return gamePhase == GameAnimationPhase.Phone && !isFinish ? s_PhonePoses.GetRandomItem() : s_PicPoses.GetRandomItem();
                default:
                    return GetNPCRandomAnimData();
            }
        }

        /// <summary>
        /// The phone prop of the pose; -1 when it holds none.
        /// </summary>
        public int GetPhoneIndex(string animName)
        {
            return System.Array.FindIndex(s_PhonePoses, pose => pose.AnimName == animName);
        }

        public int GetPhoneIndex(CCAnimationData animData)
        {
            return animData == null ? -1 : GetPhoneIndex(animData.AnimName);
        }

        public bool isPicPose(CCAnimationData animData)
        {
            return animData != null && s_NPCPoses.Exists(pose => pose.AnimName == animData.AnimName);
        }

        public CCAnimationData GetNPCRandomAnimData()
        {
            return s_NPCPoses.GetRandomItem();
        }

        public CCAnimationData GetNPCAnimDataByName(string animName)
        {
            return s_NPCPoses.Find(pose => pose.AnimName == animName);
        }
    }
}
