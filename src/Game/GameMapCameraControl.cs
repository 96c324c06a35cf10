using System;
using UnityEngine;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The scene camera rig: the camera sits under a TallenorSceneObjectFollow that follows the
    /// target. A drag orbits the camera around the target within limits, a pinch zooms, and both
    /// spring back to the normal place; MoveCamera flies the rig to a new normal place.
    /// </summary>
    public class GameMapCameraControl : MonoBehaviour
    {
        [SerializeField]
        private TallenorSceneObjectFollow m_CameraFollow;
        [SerializeField]
        private Transform m_FollowTarget;
        [SerializeField]
        private Vector3 m_NormalPos;
        [SerializeField]
        private Vector3 m_NormalEuler;
        /// <summary>
        /// Degrees of orbit per pixel dragged, and the largest orbit each way.
        /// </summary>
        [SerializeField]
        private float m_RotateSpeed = 0.2f;
        [SerializeField]
        private Vector2 m_MaxRotate = new Vector2(30f, 15f);
        [SerializeField]
        private float m_ZoomSpeed = 0.005f;
        [SerializeField]
        private TallenorFloatRange m_ZoomRange = new TallenorFloatRange(0.6f, 1.4f);

        private Vector3 m_NormalOffset;
        private Vector2 m_Rotate;
        private float m_Zoom = 1f;

        public TallenorSceneObjectFollow CameraFollow
        {
            get { return m_CameraFollow; }
        }

        public float CameraFollowDumpping
        {
            set { m_CameraFollow.followDumpping.Value = value; }
        }

        /// <summary>
        /// Makes the rig's present place its normal place around the target.
        /// </summary>
        public void ResetFollowTarget()
        {
            m_CameraFollow.SetFollowTarget(m_FollowTarget);
            m_NormalOffset = m_CameraFollow.FollowTargetOffset;
            m_Rotate = Vector2.zero;
            m_Zoom = 1f;
        }

        public void RotateCamera(Vector2 delta)
        {
            m_Rotate.x = Mathf.Clamp(m_Rotate.x + delta.x * m_RotateSpeed, -m_MaxRotate.x, m_MaxRotate.x);
            m_Rotate.y = Mathf.Clamp(m_Rotate.y - delta.y * m_RotateSpeed, -m_MaxRotate.y, m_MaxRotate.y);
            ApplyOffset();
        }

        public void ZoomCamera(float delta)
        {
            m_Zoom = Mathf.Clamp(m_Zoom - delta * m_ZoomSpeed, m_ZoomRange.From, m_ZoomRange.To);
            ApplyOffset();
        }

        public void ResumeCameraToNormalPos()
        {
            m_Rotate = Vector2.zero;
            m_Zoom = 1f;
            ApplyOffset();
        }

        /// <summary>
        /// Flies the rig to the position and angles, then follows the target from there.
        /// </summary>
        public void MoveCamera(Vector3 pos, Vector3 euler, float time, Action onComplete)
        {
            m_CameraFollow.enabled = false;
            var rig = m_CameraFollow.gameObject;
            LeanTween.cancel(rig);
            LeanTween.move(rig, pos, time);
            LeanTween.rotateLocal(rig, euler, time).setOnComplete(() =>
            {
                ResetFollowTarget();
                m_CameraFollow.enabled = true;
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        public void MoveCameraToNormalPos(float time, Action onComplete)
        {
            MoveCamera(m_NormalPos, m_NormalEuler, time, onComplete);
        }

        /// <summary>
        /// The normal offset turned about the target (sideways, then up and down) and scaled by
        /// the zoom.
        /// </summary>
        private void ApplyOffset()
        {
            var side = Vector3.Cross(Vector3.up, m_NormalOffset).normalized;
            var turn = Quaternion.AngleAxis(m_Rotate.x, Vector3.up) * Quaternion.AngleAxis(m_Rotate.y, side);
            m_CameraFollow.FollowTargetOffset = turn * m_NormalOffset * m_Zoom;
        }
    }
}
