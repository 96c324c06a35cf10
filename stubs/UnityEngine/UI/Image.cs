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

        // The sprite's size in pixels (its 100 pixels per unit match the canvas's).
        public override void SetNativeSize()
        {
            if (m_Sprite == null) return;
            SetSize(new Vector2(m_Sprite.rect.width, m_Sprite.rect.height));
        }
    }
}
