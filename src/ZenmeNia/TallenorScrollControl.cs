using UnityEngine;
using UnityEngine.UI;

namespace ZenmeNia
{
    /// <summary>
    /// A scroll list: the ScrollRect and the grid that lays out its items as the scroll's content.
    /// </summary>
    public class TallenorScrollControl : MonoBehaviour
    {
        [SerializeField]
        private ScrollRect m_ScrollRect;

        [SerializeField]
        private GridLayoutGroup m_GridGroup;

        public ScrollRect ScrollRect
        {
            get { return m_ScrollRect; }
        }

        public GridLayoutGroup GridGroup
        {
            get { return m_GridGroup; }
        }

        private RectTransform GridRect
        {
            get { return m_GridGroup.GetComponent<RectTransform>(); }
        }

        /// <summary>
        /// Sizes the grid to hold its items along the scroll's axis and scrolls back to its start
        /// (top or left), ending any slide of the grid.
        /// </summary>
        public void InitSize()
        {
            LeanTween.cancel(m_GridGroup.gameObject);
            var count = 0;
            foreach (Transform child in m_GridGroup.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    count++;
                }
            }
            var rect = GridRect;
            var size = rect.sizeDelta;
            var padding = m_GridGroup.padding;
            var cell = m_GridGroup.cellSize;
            var spacing = m_GridGroup.spacing;
            if (m_ScrollRect.horizontal && !m_ScrollRect.vertical)
            {
                var rows = Mathf.Max(1, Mathf.FloorToInt((size.y - padding.vertical + spacing.y + 0.001f) / (cell.y + spacing.y)));
                var columns = Mathf.CeilToInt(count / (float)rows);
                size.x = padding.horizontal + columns * cell.x + Mathf.Max(0, columns - 1) * spacing.x;
            }
            else
            {
                var columns = Mathf.Max(1, Mathf.FloorToInt((size.x - padding.horizontal + spacing.x + 0.001f) / (cell.x + spacing.x)));
                var rows = Mathf.CeilToInt(count / (float)columns);
                size.y = padding.vertical + rows * cell.y + Mathf.Max(0, rows - 1) * spacing.y;
            }
            rect.sizeDelta = size;
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            m_ScrollRect.normalizedPosition = new Vector2(0f, 1f);
        }

        /// <summary>
        /// Takes the items out of the grid at once and destroys them.
        /// </summary>
        public void Clear()
        {
            var items = new System.Collections.Generic.List<Transform>();
            foreach (Transform child in m_GridGroup.transform)
            {
                items.Add(child);
            }
            foreach (var item in items)
            {
                item.SetParent(null, false);
                Destroy(item.gameObject);
            }
        }

        public void SetGridEnable(bool enable)
        {
            m_GridGroup.enabled = enable;
            if (enable)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(GridRect);
            }
        }
    }
}
