using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Builds the game's characters from their role configs (the prefab Roles/&lt;config id&gt;).
    /// </summary>
    public class TallenorRoleControl
    {
        /// <summary>
        /// A character for one use, under the parent, named as asked.
        /// </summary>
        public TallenorRoleEntity CreateTempRole(string configId, string name, Transform parent = null, bool active = true)
        {
            var roleObject = TallenorLoad.InstantiateOrCreate("Roles/" + configId, parent);
            roleObject.name = name;
            roleObject.SetActive(active);
            var role = roleObject.GetOrAddComponent<TallenorRoleEntity>();
            role.ConfigId = configId;
            return role;
        }
    }

    /// <summary>
    /// A character: its config and its animation.
    /// </summary>
    public class TallenorRoleEntity : MonoBehaviour
    {
        public string ConfigId { get; set; }

        public TallenorRoleAnimation Animation
        {
            get { return gameObject.GetOrAddComponent<TallenorRoleAnimation>(); }
        }
    }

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
