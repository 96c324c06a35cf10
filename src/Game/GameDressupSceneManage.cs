using UnityEngine;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The manager of a dress-up scene (six themes): the role poses in its idle cycle and the
    /// dress-up UI on the same object shows the theme's items. A locked theme waits for its purchase.
    /// </summary>
    public class GameDressupSceneManage : GameGenericSceneBase
    {
        [Inject]
        public TallenorDressupData dressupData { get; set; }

        protected override void initCharacter()
        {
            base.initCharacter();
            m_CurRole.transform.localRotation = Quaternion.identity;
            m_CurRole.Animation.SetAnimatorController("dressup_animator");
            m_CurRole.Animation.SetCrossEnable(true);
            m_CurRole.Animation.SetAnimationData(new DressupAnimationData());
            m_CurRole.Animation.SetAutoSwithEnable(true);
            m_CurRole.Animation.SwitchAnimation();
        }

        protected override void PlayStart()
        {
            base.PlayStart();
            GetComponent<TallenorDressupUIControl>().Init(dressupData.GetSceneID(GlobalData.CurSceneID));
            GuideData.SetGuideFinished(GuideKey.Map_Dressup);
        }
    }
}
