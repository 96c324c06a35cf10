using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenmeNia
{
    /// <summary>
    /// A button in a scroll list. A drag along the button's drag direction drags the button out of
    /// the list; any other drag scrolls the list. A tap clicks it.
    /// </summary>
    public class TallenorScrollDragButton : TallenorUIDragButton
    {
        public enum DragType
        {
            None,
            Horizontal,
            Vertical,
        }

        /// <summary>
        /// The direction that drags the button out; None leaves every drag to the scroll.
        /// </summary>
        [SerializeField]
        protected DragType m_DefaultDragType = DragType.None;

        private ScrollRect m_Scroll;

        /// <summary>
        /// The direction of the current drag.
        /// </summary>
        protected DragType CurMoveType { get; private set; }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            var move = eventData.delta != Vector2.zero ? eventData.delta : eventData.position - eventData.pressPosition;
            CurMoveType = Mathf.Abs(move.x) >= Mathf.Abs(move.y) ? DragType.Horizontal : DragType.Vertical;
            m_Scroll = null;
            if (CurMoveType == m_DefaultDragType)
            {
                base.OnBeginDrag(eventData);
                return;
            }
            m_Scroll = GetComponentInParent<ScrollRect>();
            if (m_Scroll != null)
            {
                m_Scroll.OnBeginDrag(eventData);
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (m_Scroll != null)
            {
                m_Scroll.OnDrag(eventData);
                return;
            }
            base.OnDrag(eventData);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            if (m_Scroll != null)
            {
                m_Scroll.OnEndDrag(eventData);
                m_Scroll = null;
                return;
            }
            base.OnEndDrag(eventData);
        }

        protected override void OnCCDragStart(PointerEventData eventData)
        {
            OnStartDarg();
        }

        /// <summary>
        /// The button starts being dragged out of the list.
        /// </summary>
        protected virtual void OnStartDarg()
        {
            base.OnCCDragStart(null);
        }
    }
}
