using System;
using System.Collections;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Plays a character's animations through its Animator. The scene's animation data hands out
    /// the next animation on each switch; with auto switch on, a clip that is not looped switches
    /// to the next one when it ends. Cross fade blends into a new clip instead of cutting to it.
    /// </summary>
    public class TallenorRoleAnimation : MonoBehaviour
    {
        /// <summary>
        /// The cross fade's length, as a part of the current clip.
        /// </summary>
        private const float CrossFadeLength = 0.1f;

        /// <summary>
        /// Called with each animation as it starts and, for a clip that is not looped, as it ends.
        /// </summary>
        public Action<CCAnimationData> m_OnPlayAnimation;
        public Action<CCAnimationData> m_OnFinishAnimation;

        private ISceneAnimationData m_SceneAnimData;
        private bool m_AutoSwitch;
        private bool m_CrossEnable;
        private bool m_Finished;
        private bool m_NewData;
        private Animator m_Animator;

        public Animator animator
        {
            get
            {
                if (m_Animator == null)
                {
                    m_Animator = GetComponentInChildren<Animator>();
                    if (m_Animator == null)
                    {
                        m_Animator = gameObject.AddComponent<Animator>();
                    }
                }
                return m_Animator;
            }
        }

        public ISceneAnimationData SceneAnimData
        {
            get { return m_SceneAnimData; }
        }

        public CCAnimationData CurrAnimData { get; private set; }

        public void SetAnimatorController(string controllerPath)
        {
            animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(controllerPath);
        }

        public void SetAnimationData(ISceneAnimationData sceneAnimData)
        {
            m_SceneAnimData = sceneAnimData;
            m_NewData = true;
        }

        public void SetAutoSwithEnable(bool enable)
        {
            m_AutoSwitch = enable;
        }

        public void SetCrossEnable(bool enable)
        {
            m_CrossEnable = enable;
        }

        /// <summary>
        /// Plays the next animation of the scene's animation data.
        /// </summary>
        public void SwitchAnimation()
        {
            var animData = m_SceneAnimData != null ? m_SceneAnimData.GetNextAnimData() : null;
            if (animData != null)
            {
                Play(animData);
            }
        }

        public void Play(string animName)
        {
            Play(new CCAnimationData(animName));
        }

        /// <summary>
        /// Starts the clip from its beginning with its sound; with cross fade on, a clip other than
        /// the one playing is blended in.
        /// </summary>
        public void Play(CCAnimationData animData)
        {
            CurrAnimData = animData;
            m_Finished = false;
            m_NewData = false;
            animator.enabled = true;
            if (m_CrossEnable && !animator.GetCurrentAnimatorStateInfo(0).IsName(animData.AnimName))
            {
                animator.CrossFade(animData.AnimName, CrossFadeLength, 0, 0f);
            }
            else
            {
                animator.Play(animData.AnimName, 0, 0f);
            }
            TallenorAudio.PlaySound(animData.Audio);
            if (m_OnPlayAnimation != null)
            {
                m_OnPlayAnimation(animData);
            }
        }

        /// <summary>
        /// Plays the clip; yielded, it waits until the clip ends or another one is played.
        /// </summary>
        public IEnumerator StartPlay(string animName)
        {
            return StartPlay(new CCAnimationData(animName));
        }

        public IEnumerator StartPlay(CCAnimationData animData)
        {
            Play(animData);
            while (CurrAnimData == animData && !IsClipEnded(animData))
            {
                yield return null;
            }
        }

        public void Stop()
        {
            CurrAnimData = null;
            animator.enabled = false;
        }

        /// <summary>
        /// The length of the animation's clip in the controller; for a clip the controller does
        /// not hold, the length of the state while it plays, else 0.
        /// </summary>
        public float GetAnimatinClipLength(CCAnimationData animData)
        {
            if (animData == null)
            {
                return 0f;
            }
            var controller = animator.runtimeAnimatorController;
            if (controller != null)
            {
                foreach (var clip in controller.animationClips)
                {
                    if (clip != null && clip.name == animData.AnimName)
                    {
                        return clip.length;
                    }
                }
            }
            var info = animator.GetCurrentAnimatorStateInfo(0);
            return info.IsName(animData.AnimName) ? info.length : 0f;
        }

        private void Update()
        {
            // With auto switch, new animation data takes over at once from the clip of the data
            // before, which may loop or be missing from the new controller.
            if (m_NewData && m_AutoSwitch)
            {
                SwitchAnimation();
            }
            if (CurrAnimData == null || m_Finished || IsLooped(CurrAnimData) || !IsClipEnded(CurrAnimData))
            {
                return;
            }
            m_Finished = true;
            var finished = CurrAnimData;
            if (m_OnFinishAnimation != null)
            {
                m_OnFinishAnimation(finished);
            }
            if (m_AutoSwitch && CurrAnimData == finished)
            {
                SwitchAnimation();
            }
        }

        private static bool IsLooped(CCAnimationData animData)
        {
            return animData.mWrapMode == WrapMode.Loop || animData.mWrapMode == WrapMode.PingPong || animData.mWrapMode == WrapMode.ClampForever;
        }

        /// <summary>
        /// Whether the animator has played the clip to its end (a looped clip never ends).
        /// </summary>
        private bool IsClipEnded(CCAnimationData animData)
        {
            if (IsLooped(animData) || !animator.isActiveAndEnabled)
            {
                return false;
            }
            var info = animator.GetCurrentAnimatorStateInfo(0);
            return info.IsName(animData.AnimName) && info.normalizedTime >= 1f;
        }
    }
}
