using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Breathes the object's scale up to m_Scale and back while it is enabled; disabling it stops
    /// and restores the scale.
    /// </summary>
    public class TallenorTweenScale : TallenorTweenBase
    {
        [SerializeField]
        private float m_Scale = 1.1f;

        private Vector3 m_OriginScale;
        private LTDescr m_Tween;

        private void OnEnable()
        {
            m_OriginScale = transform.localScale;
            m_Tween = LeanTween.scale(gameObject, m_OriginScale * m_Scale, m_Duration).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
        }

        private void OnDisable()
        {
            if (m_Tween != null)
            {
                LeanTween.cancel(gameObject);
                m_Tween = null;
                transform.localScale = m_OriginScale;
            }
        }

        public bool IsTweening
        {
            get { return m_Tween != null; }
        }
    }
}
