// Stand-in for UnityEngine.UI's LayoutGroup, GridLayoutGroup and LayoutRebuilder and UnityEngine's
// RectOffset (Unity does not run here). A grid places its active children in cells from the top-left
// corner, row by row, and sizes them to the cell; it lays them out again in LateUpdate when its
// children or its settings have changed since the last layout, or at once when asked.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField] private int m_Left, m_Right, m_Top, m_Bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }

        public int left { get { return m_Left; } set { m_Left = value; } }
        public int right { get { return m_Right; } set { m_Right = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
        public int horizontal { get { return m_Left + m_Right; } }
        public int vertical { get { return m_Top + m_Bottom; } }
    }
}

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [NonSerialized] private readonly List<RectTransform> m_LaidOut = new List<RectTransform>();
        [NonSerialized] private List<float> m_LaidOutSettings;

        /// <summary>
        /// A null padding is replaced here by an empty RectOffset, while Unity's setter stores
        /// whatever value it is given.
        /// </summary>
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value ?? new RectOffset(); } }

        protected RectTransform rectTransform { get { return transform as RectTransform; } }

        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        // The settings the layout depends on, so that a change to any of them is noticed.
        protected virtual void Settings(List<float> s)
        {
            var rt = rectTransform;
            s.AddRange(new float[] { m_Padding.left, m_Padding.right, m_Padding.top, m_Padding.bottom, rt.sizeDelta.x, rt.sizeDelta.y, rt.pivot.x, rt.pivot.y });
        }

        private List<float> Settings()
        {
            var s = new List<float>();
            Settings(s);
            return s;
        }

        // The active children, in sibling order, that the group lays out.
        protected List<RectTransform> ActiveChildren()
        {
            var list = new List<RectTransform>();
            foreach (Transform child in transform)
            {
                if (child is RectTransform rt && child.gameObject.activeSelf) list.Add(rt);
            }
            return list;
        }

        internal void Rebuild()
        {
            SetLayoutHorizontal();
            SetLayoutVertical();
            m_LaidOut.Clear();
            m_LaidOut.AddRange(ActiveChildren());
            m_LaidOutSettings = Settings();
        }

        private bool Changed()
        {
            if (m_LaidOutSettings == null || !m_LaidOutSettings.SequenceEqual(Settings())) return true;
            var children = ActiveChildren();
            if (children.Count != m_LaidOut.Count) return true;
            for (int i = 0; i < children.Count; i++) if (children[i] != m_LaidOut[i]) return true;
            return false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_LaidOutSettings = null;
        }

        /// <summary>
        /// Unity's LayoutGroup has no such per-frame check: a group is laid out when something
        /// marks it dirty, before the canvas draws. Here a change is found only by comparing the
        /// active children and Settings with those of the last layout. A change to a child's own
        /// pivot, which Place reads but neither records, therefore does not by itself bring a new
        /// layout.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (Changed()) Rebuild();
        }
    }

    /// <summary>
    /// Unity's GridLayoutGroup also takes a start corner, a start axis and a child alignment. This
    /// one always fills cells from the top-left, row by row.
    /// </summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Spacing = Vector2.zero;
        [SerializeField] private Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] private int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        protected override void Settings(List<float> s)
        {
            base.Settings(s);
            s.AddRange(new float[] { m_CellSize.x, m_CellSize.y, m_Spacing.x, m_Spacing.y, (int)m_Constraint, m_ConstraintCount });
        }

        private int Columns(int count)
        {
            switch (m_Constraint)
            {
                case Constraint.FixedColumnCount:
                    return m_ConstraintCount;
                case Constraint.FixedRowCount:
                    return Mathf.Max(1, Mathf.CeilToInt(count / (float)m_ConstraintCount));
                default:
                    float width = rectTransform.rect.width - m_Padding.horizontal + m_Spacing.x;
                    return Mathf.Max(1, Mathf.FloorToInt((width + 0.001f) / (m_CellSize.x + m_Spacing.x)));
            }
        }

        public override void SetLayoutHorizontal() { Place(0); }
        public override void SetLayoutVertical() { Place(1); }

        // Places the children along one axis: x from the left edge, y down from the top edge.
        private void Place(int axis)
        {
            var children = ActiveChildren();
            int columns = Columns(children.Count);
            var rect = rectTransform.rect;
            for (int i = 0; i < children.Count; i++)
            {
                var child = children[i];
                var size = child.sizeDelta;
                var pos = child.localPosition;
                if (axis == 0)
                {
                    size.x = m_CellSize.x;
                    pos.x = rect.xMin + m_Padding.left + (i % columns) * (m_CellSize.x + m_Spacing.x) + m_CellSize.x * child.pivot.x;
                }
                else
                {
                    size.y = m_CellSize.y;
                    pos.y = rect.yMax - m_Padding.top - (i / columns) * (m_CellSize.y + m_Spacing.y) - m_CellSize.y * (1f - child.pivot.y);
                }
                // Unity pins each child's anchors to the group's top-left corner and sets its
                // anchoredPosition. This stub leaves the child's anchors as they are and writes
                // localPosition, so sizeDelta equals the cell size only where the child's anchors
                // meet at one point.
                child.sizeDelta = size;
                child.localPosition = pos;
            }
        }
    }

    public static class LayoutRebuilder
    {
        // Lays out every active layout group under the root (the root included) at once.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            // Only layout groups are laid out here, unlike Unity, whose rebuild also runs the
            // other layout controllers under the root, such as ContentSizeFitter.
            foreach (var group in layoutRoot.GetComponentsInChildren<LayoutGroup>())
            {
                if (group.isActiveAndEnabled) group.Rebuild();
            }
        }
    }
}
