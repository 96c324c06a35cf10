using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenmeNia
{
    /// <summary>
    /// A button that can be dragged: while dragged, its drag transform follows the finger; on
    /// release it moves back home and OnMoveBackFinish is called.
    /// </summary>
    public class TallenorUIDragButton : TallenorUINormalButton, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private const float MoveBackTime = 0.2f;

        [SerializeField]
        protected Transform m_DragTrans;

        protected bool m_InDrag;

        private Vector3 m_DragHome;

        protected override void Awake()
        {
            if (m_DragTrans == null)
            {
                m_DragTrans = transform;
            }
            base.Awake();
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (IsTouchEnabled)
            {
                OnCCDragStart(eventData);
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            OnCCDragMove(eventData);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (m_InDrag)
            {
                OnCCDragEnd(eventData);
            }
        }

        protected virtual void OnCCDragStart(PointerEventData eventData)
        {
            LeanTween.cancel(m_DragTrans.gameObject);
            m_DragHome = m_DragTrans.localPosition;
            m_InDrag = true;
        }

        protected virtual void OnCCDragMove(PointerEventData eventData)
        {
            if (m_InDrag && eventData != null)
            {
                var world = TallenorMainController.UICamera.ScreenToWorldPoint(eventData.position);
                m_DragTrans.position = new Vector3(world.x, world.y, m_DragTrans.position.z);
            }
        }

        /// <summary>
        /// Ends the drag (also called without an event when the game ends it) and moves back home.
        /// </summary>
        protected virtual void OnCCDragEnd(PointerEventData eventData)
        {
            if (!m_InDrag)
            {
                return;
            }
            m_InDrag = false;
            LeanTween.moveLocal(m_DragTrans.gameObject, m_DragHome, MoveBackTime).setEase(LeanTweenType.easeOutQuad)
                .onComplete = OnMoveBackFinish;
        }

        protected virtual void OnMoveBackFinish()
        {
            m_DragTrans.localPosition = m_DragHome;
        }
    }
}
