using UnityEngine;

namespace Game
{
    /// <summary>
    /// The catwalk camera: from where it is added it glides to the contest's near spot while
    /// m_NearCount is above 0, which counts down the seconds spent there, then glides back.
    /// </summary>
    public class ContestCatwalkCameraControl : MonoBehaviour
    {
        private const float Speed = 1f;

        public int m_NearCount;

        private Vector3 m_FarPos;
        private float m_NearTime;

        void Start()
        {
            m_FarPos = transform.localPosition;
        }

        void Update()
        {
            var target = m_NearCount > 0 ? ContestData.Instance.CameraNearPos : m_FarPos;
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, Speed * Time.deltaTime);
            if (m_NearCount > 0 && transform.localPosition == target && (m_NearTime += Time.deltaTime) >= 1f)
            {
                m_NearTime = 0f;
                m_NearCount--;
            }
        }
    }
}
