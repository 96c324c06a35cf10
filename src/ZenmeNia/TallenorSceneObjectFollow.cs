using System;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Keeps the object at its target's position plus an offset, easing toward it when damping is
    /// used, and looking at the point it looked at when the target was set.
    /// </summary>
    public class TallenorSceneObjectFollow : MonoBehaviour
    {
        /// <summary>
        /// How fast the object closes in on its place: the part of the way covered per second.
        /// </summary>
        [Serializable]
        public class Dumpping
        {
            public bool Used = true;
            public float Value = 1.5f;
        }

        public Dumpping followDumpping = new Dumpping();

        [SerializeField]
        private Transform m_FollowTargetTrans;
        [SerializeField]
        private Vector3 m_FollowTargetOffset;
        private Vector3 m_LookOffset;

        public Transform FollowTargetTrans
        {
            get { return m_FollowTargetTrans; }
        }

        public Vector3 FollowTargetOffset
        {
            get { return m_FollowTargetOffset; }
            set { m_FollowTargetOffset = value; }
        }

        /// <summary>
        /// Follows the target from where the object is now: the offset and the point looked at
        /// (on the line of sight, level with the target) are taken from the present place.
        /// </summary>
        public void SetFollowTarget(Transform target)
        {
            m_FollowTargetTrans = target;
            var position = transform.position;
            m_FollowTargetOffset = position - target.position;
            var lookPoint = position + transform.forward * Vector3.Dot(target.position - position, transform.forward);
            m_LookOffset = lookPoint - target.position;
        }

        private void LateUpdate()
        {
            if (m_FollowTargetTrans == null)
            {
                return;
            }
            var place = m_FollowTargetTrans.position + m_FollowTargetOffset;
            transform.position = followDumpping.Used ? Vector3.Lerp(transform.position, place, Mathf.Clamp01(followDumpping.Value * Time.deltaTime)) : place;
            var look = m_FollowTargetTrans.position + m_LookOffset - transform.position;
            if (look.sqrMagnitude > 1e-6f)
            {
                transform.rotation = Quaternion.LookRotation(look);
            }
        }
    }
}
