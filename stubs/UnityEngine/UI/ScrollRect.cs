// Stand-in for UnityEngine.UI's ScrollRect (Unity does not run here). Dragging moves the content by
// the pointer's movement (in the content's plane, through the canvas camera if any); the normalized
// positions are read from and written to where the content lies in the viewport. After a drag the
// content glides on with its velocity (inertia) and, if Elastic, springs back inside the viewport;
// Clamped keeps it inside. onValueChanged is raised whenever the content has moved.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's ScrollRect, this one takes no scroll-wheel events and has no scrollbars.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        /// <summary>
        /// Unity exposes these as the settable elasticity and decelerationRate, with these values
        /// as their defaults; here they are fixed.
        /// </summary>
        private const float k_Elasticity = 0.1f;
        private const float k_DecelerationRate = 0.135f;

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] private Vector2 m_Velocity;
        [NonSerialized] private bool m_Dragging;
        [NonSerialized] private Vector2 m_LastPointer;
        [NonSerialized] private bool m_HasPrev;
        [NonSerialized] private Vector2 m_PrevMin, m_PrevMax;
        [NonSerialized] private Vector2? m_LastFrameMin;

        public RectTransform content { get { return m_Content; } set { m_Content = value; m_HasPrev = false; Remember(); } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        private RectTransform ViewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        // The content's rect in the viewport's space; along an axis where the content is smaller
        // than the viewport it is widened to the viewport's size about the content's pivot.
        private void Bounds(out Vector2 viewMin, out Vector2 viewMax, out Vector2 contentMin, out Vector2 contentMax)
        {
            var view = ViewRect;
            var r = view.rect;
            viewMin = new Vector2(r.xMin, r.yMin);
            viewMax = new Vector2(r.xMax, r.yMax);
            ContentRaw(out contentMin, out contentMax);
            for (int axis = 0; axis < 2; axis++)
            {
                float excess = (viewMax[axis] - viewMin[axis]) - (contentMax[axis] - contentMin[axis]);
                if (excess <= 0f) continue;
                float pivot = m_Content.pivot[axis];
                contentMin[axis] -= excess * pivot;
                contentMax[axis] += excess * (1f - pivot);
            }
        }

        private void ContentRaw(out Vector2 min, out Vector2 max)
        {
            var view = ViewRect;
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            foreach (var c in corners)
            {
                var p = view.InverseTransformPoint(c);
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
        }

        private float GetNormalized(int axis)
        {
            if (m_Content == null) return 0f;
            Bounds(out var viewMin, out var viewMax, out var contentMin, out var contentMax);
            float hidden = (contentMax[axis] - contentMin[axis]) - (viewMax[axis] - viewMin[axis]);
            if (hidden <= 0f) return viewMin[axis] > contentMin[axis] ? 1f : 0f;
            return (viewMin[axis] - contentMin[axis]) / hidden;
        }

        private void SetNormalized(float value, int axis)
        {
            if (m_Content == null) return;
            Bounds(out var viewMin, out var viewMax, out var contentMin, out var contentMax);
            float hidden = (contentMax[axis] - contentMin[axis]) - (viewMax[axis] - viewMin[axis]);
            var move = Vector2.zero;
            move[axis] = viewMin[axis] - value * hidden - contentMin[axis];
            if (Mathf.Abs(move[axis]) < 0.01f) return;
            if (!m_HasPrev) Remember();
            MoveContent(move);
            // The event is raised here at once, whereas Unity raises onValueChanged from its
            // LateUpdate once it sees that the content has moved.
            NotifyIfMoved();
        }

        // Moves the content by an offset given in the viewport's space.
        private void MoveContent(Vector2 offset)
        {
            var view = ViewRect;
            var worldOffset = view.TransformPoint(offset) - view.TransformPoint(Vector2.zero);
            m_Content.position += worldOffset;
        }

        // How far the content must move (in the viewport's space) to lie inside the viewport.
        private Vector2 OutOfBounds()
        {
            Bounds(out var viewMin, out var viewMax, out var contentMin, out var contentMax);
            var offset = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !m_Horizontal : !m_Vertical) continue;
                if (contentMin[axis] > viewMin[axis]) offset[axis] = viewMin[axis] - contentMin[axis];
                else if (contentMax[axis] < viewMax[axis]) offset[axis] = viewMax[axis] - contentMax[axis];
            }
            return offset;
        }

        // Remembers where the content lies, to tell later whether it has moved.
        private void Remember()
        {
            if (m_Content == null) return;
            ContentRaw(out m_PrevMin, out m_PrevMax);
            m_HasPrev = true;
        }

        private void NotifyIfMoved()
        {
            if (m_Content == null) return;
            if (!m_HasPrev) { Remember(); return; }
            ContentRaw(out var min, out var max);
            if (min == m_PrevMin && max == m_PrevMax) return;
            m_PrevMin = min;
            m_PrevMax = max;
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!m_HasPrev) Remember();
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            m_Velocity = Vector2.zero;
            m_LastPointer = eventData.position;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            // The pointer's movement since the last event: its delta, or if that is zero, the
            // change of its position.
            var from = m_LastPointer;
            var to = eventData.delta != Vector2.zero ? from + eventData.delta : eventData.position;
            m_LastPointer = to;
            var view = ViewRect;
            var canvas = Canvas.Of(view);
            Vector2 move;
            if (canvas == null) move = to - from;
            else
            {
                var plane = view.position;
                move = view.InverseTransformPoint(canvas.ScreenToWorld(to, plane)) - view.InverseTransformPoint(canvas.ScreenToWorld(from, plane));
            }
            if (!m_Horizontal) move.x = 0f;
            if (!m_Vertical) move.y = 0f;
            if (!m_HasPrev) Remember();
            MoveContent(move);
            // Unity resists an Elastic drag past the viewport's edge, moving the content less the
            // further out it is. Here an Elastic drag moves it by the full pointer movement, and
            // only Clamped is corrected while dragging.
            if (m_MovementType == MovementType.Clamped) MoveContent(OutOfBounds());
            NotifyIfMoved();
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            ContentRaw(out var before, out _);
            if (!m_Dragging && dt > 0f)
            {
                var offset = OutOfBounds();
                var move = Vector2.zero;
                for (int axis = 0; axis < 2; axis++)
                {
                    float v = m_Velocity[axis];
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        move[axis] = Spring(offset[axis], ref v, dt);
                    }
                    else if (m_MovementType == MovementType.Clamped && offset[axis] != 0f)
                    {
                        move[axis] = offset[axis];
                        v = 0f;
                    }
                    else if (m_Inertia)
                    {
                        v *= Mathf.Pow(k_DecelerationRate, dt);
                        if (Mathf.Abs(v) < 1f) v = 0f;
                        move[axis] = v * dt;
                    }
                    else v = 0f;
                    m_Velocity[axis] = v;
                }
                if (move != Vector2.zero) MoveContent(move);
            }
            else if (m_Dragging && m_Inertia && dt > 0f && m_LastFrameMin.HasValue)
            {
                var measured = (before - m_LastFrameMin.Value) / dt;
                m_Velocity = Vector2.Lerp(m_Velocity, measured, dt * 10f);
            }
            NotifyIfMoved();
            ContentRaw(out var after, out _);
            m_LastFrameMin = after;
        }

        // One step of a critically damped spring that pulls the content by `offset` into place over
        // about the elasticity time; returns this step's movement and updates the velocity.
        private static float Spring(float offset, ref float velocity, float dt)
        {
            float omega = 2f / k_Elasticity;
            float d0 = -offset;
            float e = Mathf.Exp(-omega * dt);
            float d1 = (d0 + (velocity + omega * d0) * dt) * e;
            velocity = (velocity - omega * (velocity + omega * d0) * dt) * e;
            if (Mathf.Abs(d1) < 0.01f) { velocity = 0f; d1 = 0f; }
            return d1 - d0;
        }
    }
}
