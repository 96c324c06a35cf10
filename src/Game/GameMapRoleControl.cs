/*
 * Takes a role entity, parents it under m_RoleParent, sets up its map animation, puts a capsule
 * collider on the parent for touch hit tests, and shows a snapshot of the role in a RawImage. Init
 * must run first, because CleanRole, IsTouchRole and the camera methods all use the role, collider
 * and mask it sets up. ShowRoleInFrontCamera and ResumeRoleInMainCamera work as a pair. The first
 * turns pose animation off, puts the role on layer 9 and fades the black mask in to alpha 0.75.
 * The second fades the mask out and only undoes those steps once the fade completes. CleanRole
 * destroys the snapshot and returns the role to the parent it had before Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;
using TabTale;

namespace Game
{
    public class GameMapRoleControl : GameView
    {
        [SerializeField] private Transform m_RoleParent;
        private TallenorRoleEntity m_Role;
        private CapsuleCollider m_RoleCollider;
        private Transform m_RoleOriginParent;

        [SerializeField] private RawImage m_AvatarImage;

        [SerializeField] private GameObject m_BgMaskGo;
        private Collider m_BgMaskCollider;

        [Inject] public GameMapConfigData configData { get; set; }

        public void Init(TallenorRoleEntity role)
        {
            InitRole(role);

            InitBgMask();
        }

        private void InitRole(TallenorRoleEntity role)
        {
            if (m_RoleParent == null)
            {
                // When no parent is assigned in the inspector, the role is placed directly under
                // this view.
                m_RoleParent = transform;
            }

            m_Role = role;
            // The original parent is saved before reparenting so that CleanRole can put the role
            // back there.
            m_RoleOriginParent = m_Role.transform.parent;

            TallenorLoad.SetParent(m_Role.transform, m_RoleParent);
            m_Role.gameObject.SetActive(true);

            m_Role.Animation.SetAnimatorController("map_animator");
            m_Role.Animation.SetAnimationData(configData.AnimationData);

            // The collider sits on the parent, not on the role, so IsTouchRole matches hits on the
            // parent. With center y 0.9 and height 1.8 it runs from the parent origin up to 1.8
            // units.
            m_RoleCollider = TallenorLoad.GetOrAddComponent<CapsuleCollider>(m_RoleParent);
            m_RoleCollider.center = new Vector3(0, 0.9f, 0);
            m_RoleCollider.radius = 0.3f;
            m_RoleCollider.height = 1.8f;

            InitAvatar();

            m_Role.Animation.SetAutoSwithEnable(true);
            m_Role.Animation.SetCrossEnable(true);

            m_Role.Animation.Play(new CCAnimationData("standby", string.Empty, WrapMode.Loop));
        }

        public void CleanRole()
        {
            CleanAvatar();

            // CleanRole only undoes the avatar and the parenting. Layer 0 is reset on the role
            // itself, while ShowRoleInFrontCamera set the layer on m_RoleParent.
            TallenorLoad.SetParent(m_Role.transform, m_RoleOriginParent);
            m_Role.transform.SetSelfAndChildLayer(0);
        }

        public bool IsTouchRole(Collider collider)
        {
            return this.m_RoleCollider == collider;
        }

        public void ShowRoleInFrontCamera(float time)
        {
            configData.AnimationData.IsPoseAnimEnabled = false;

            m_RoleParent.SetSelfAndChildLayer(9);

            m_BgMaskGo.SetActive(true);
            FadeBgMask(0.75f, time);
        }

        public void ResumeRoleInMainCamera(float time)
        {
            // The restore steps run only in the completion callback. If FadeBgMask is called again
            // before the fade ends, its cancel drops this tween, so the restore never happens.
            FadeBgMask(0f, time, () =>
                {
                    configData.AnimationData.IsPoseAnimEnabled = true;

                    m_RoleParent.SetSelfAndChildLayer(0);

                    m_BgMaskGo.SetActive(false);
                });
        }

        private void MoveRole(Vector3 pos, float time)
        {
            // Any running tween on the parent is cancelled first so the new rotation and move
            // don't fight an older one.
            LeanTween.cancel(m_RoleParent.gameObject);
            LeanTween.rotateLocal(m_RoleParent.gameObject, Vector3.zero, time);
            LeanTween.moveLocal(m_RoleParent.gameObject, pos, time);
        }

        #region avatar

        [Inject] public GameGLDControl gldControl { get; set; }

        private void InitAvatar()
        {
            // The snapshot texture is owned by this control and destroyed in CleanAvatar.
            m_AvatarImage.texture = gldControl.RoleProfileUnit.SnapshotRoleAvatar(m_Role, "standby", 0.5f, true);
        }

        private void CleanAvatar()
        {
            if (m_AvatarImage.texture != null)
            {
                // The reference is cleared after destroying, so a second clean does nothing.
                GameObject.Destroy(m_AvatarImage.texture);
                m_AvatarImage.texture = null;
            }
        }

        #endregion

        #region bg mask

        private void InitBgMask()
        {
            Renderer maskRender = m_BgMaskGo.GetComponent<Renderer>();
            // Reading Renderer.material gives this renderer its own material copy. The mask starts
            // fully clear, so the first fade goes from transparent to black.
            maskRender.material.color = Color.clear;

            m_BgMaskCollider = m_BgMaskGo.GetComponent<Collider>();

            m_BgMaskGo.SetActive(false);
        }

        private void FadeBgMask(float alpha, float time, Action endAction = null)
        {
            LeanTween.cancel(this.m_BgMaskGo);
            // Only the colour is tweened, to black with the given alpha. endAction may be null.
            LeanTween.color(this.m_BgMaskGo, new Color(0f, 0f, 0f, alpha), time).onComplete = endAction;
        }

        #endregion
    }
}
