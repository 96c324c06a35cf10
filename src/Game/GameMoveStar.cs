using System;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// A star waiting in its slot; touched, it flies to the target and hands its value on arrival.
    /// It sits on the root of the star prefab, next to the collider the touch finds.
    /// </summary>
    public class GameMoveStar : MonoBehaviour
    {
        [SerializeField]
        private float m_MoveTime = 0.5f;

        private Transform m_Target;
        private bool m_IsMoving;

        public int KeyIndex { get; private set; }
        public int m_StatusValue;
        public bool isAdded;
        public Action<GameMoveStar> StartMoveEvent;
        public Action<int> EndMoveEvent;

        public void init(Vector3 pos, Transform target, int value, int keyIndex)
        {
            transform.localPosition = pos;
            m_Target = target;
            m_StatusValue = value;
            KeyIndex = keyIndex;
            isAdded = false;
            m_IsMoving = false;
        }

        public void MoveToEnd()
        {
            if (m_IsMoving || isAdded)
            {
                return;
            }
            m_IsMoving = true;
            if (StartMoveEvent != null)
            {
                StartMoveEvent(this);
            }
            LeanTween.move(gameObject, m_Target.position, m_MoveTime).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
            {
                isAdded = true;
                if (EndMoveEvent != null)
                {
                    EndMoveEvent(m_StatusValue);
                }
                Destroy(gameObject);
            });
        }
    }
}
