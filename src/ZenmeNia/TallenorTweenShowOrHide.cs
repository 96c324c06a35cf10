using System;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A tween that animates the object it sits on.
    /// </summary>
    public class TallenorTweenBase : MonoBehaviour
    {
        [SerializeField]
        protected float m_Duration = 0.3f;
    }

    /// <summary>
    /// Shows the object by scaling it in and hides it by scaling it out; the object starts shown.
    /// </summary>
    public class TallenorTweenShowOrHide : TallenorTweenBase
    {
        private bool m_IsShowed = true;

        public bool IsShowed
        {
            get { return m_IsShowed; }
        }

        public void Show(Action onDone = null)
        {
            m_IsShowed = true;
            gameObject.SetActive(true);
            LeanTween.cancel(gameObject);
            transform.localScale = Vector3.zero;
            LeanTween.scale(gameObject, Vector3.one, m_Duration).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
            {
                if (onDone != null)
                {
                    onDone();
                }
            });
        }

        public void Hide(Action onDone = null)
        {
            m_IsShowed = false;
            LeanTween.cancel(gameObject);
            LeanTween.scale(gameObject, Vector3.zero, m_Duration).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
            {
                gameObject.SetActive(false);
                if (onDone != null)
                {
                    onDone();
                }
            });
        }
    }
}
