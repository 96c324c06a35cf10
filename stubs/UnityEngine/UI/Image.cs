// Stand-in for UnityEngine.UI's Image (Unity does not run here): a sprite, its fill amount and its
// native size; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        // The sprite's size in pixels, scaled by its pixels per unit against the canvas's 100.
        public override void SetNativeSize()
        {
            if (m_Sprite == null) return;
            float scale = 100f / m_Sprite.pixelsPerUnit;
            SetSize(new Vector2(m_Sprite.rect.width * scale, m_Sprite.rect.height * scale));
        }
    }
}
