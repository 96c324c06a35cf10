using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Plays a character's animations through its Animator: the scene's animation data hands out
    /// the next animation on each switch.
    /// </summary>
    public class TallenorRoleAnimation : MonoBehaviour
    {
        private ISceneAnimationData m_SceneAnimData;

        public Animator animator
        {
            get { return gameObject.GetOrAddComponent<Animator>(); }
        }

        public CCAnimationData CurrAnimData { get; private set; }

        public void SetAnimatorController(string controllerPath)
        {
            animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(controllerPath);
        }

        public void SetAnimationData(ISceneAnimationData sceneAnimData)
        {
            m_SceneAnimData = sceneAnimData;
        }

        public void SwitchAnimation()
        {
            if (m_SceneAnimData == null)
            {
                return;
            }
            var animData = m_SceneAnimData.GetNextAnimData();
            if (animData == null)
            {
                return;
            }
            CurrAnimData = animData;
            animator.enabled = true;
            animator.Play(animData.AnimName);
            TallenorAudio.PlaySound(animData.Audio);
        }

        public void Stop()
        {
            CurrAnimData = null;
            animator.enabled = false;
        }
    }
}
