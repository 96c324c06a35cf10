// Stand-in for UnityEngine.UI's Graphic and MaskableGraphic (Unity does not run here): the colour,
// raycast flag and material of a UI element; nothing is drawn. LeanTween tweens `color` through
// IColorTarget.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour, IColorTarget
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        [SerializeField] protected Material m_Material;
        private static Material s_DefaultMaterial;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material material { get { return m_Material != null ? m_Material : DefaultMaterial; } set { m_Material = value; } }

        // The shared material of UI graphics that were given none.
        private static Material DefaultMaterial
        {
            get
            {
                if (s_DefaultMaterial == null) s_DefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                return s_DefaultMaterial;
            }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return Canvas.Of(transform); } }

        Color IColorTarget.TargetColor { get { return color; } set { color = value; } }

        public virtual void SetNativeSize() { }

        // Asks for the material to be applied again at the next redraw; nothing is drawn here, and
        // `material` always gives the current one.
        public virtual void SetMaterialDirty() { }

        // Sets the size as SetNativeSize does: the anchors collapse so that sizeDelta is the size.
        protected void SetSize(Vector2 size)
        {
            var rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = size;
        }

        // Whether a screen point lies in this graphic's rect as its canvas shows it on the screen.
        internal bool ScreenRectContains(Vector2 point)
        {
            var c = canvas;
            var rt = rectTransform;
            if (c == null || rt == null) return false;
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
            foreach (var corner in corners)
            {
                var s = c.WorldToScreen(corner);
                if (s.z < 0f) return false;
                xMin = Mathf.Min(xMin, s.x); xMax = Mathf.Max(xMax, s.x);
                yMin = Mathf.Min(yMin, s.y); yMax = Mathf.Max(yMax, s.y);
            }
            return point.x >= xMin && point.x <= xMax && point.y >= yMin && point.y <= yMax;
        }
    }

    public abstract class MaskableGraphic : Graphic { }
}
