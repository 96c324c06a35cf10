/*
 * Lets the player paint dye onto a hair mesh through a TallenorMakeupPaintKit. Init gives the hair
 * renderer a MeshCollider for UV hits, builds the kit on the renderer's material, and loads that
 * hair's pattern texture. Paint is called per touch position and forwards hit UVs to the kit,
 * which calls PaintPixel for each pixel it affects; PaintPixel recolours the pattern toward the
 * current preset's hue and blends it with the brush colour. Init must run before Paint or
 * SetPaintData, and a preset must be set before the first stroke because PaintPixel reads it.
 */
using Game;
using UnityEngine;
using UnityEngine.UI;
public class HairPaintColorControl : TabTale.GameView
{

    protected ZenmeNia.TallenorMakeupPaintKit m_PaintKit;
    public string brushAssetPath = "test/hair_brush_01";
    /// <summary>
    /// Setting the size makes the brush uniform on all axes and spaces stroke points at half that
    /// size, so 80 gives a spacing of 40 per axis.
    /// </summary>
    public float BrushSize
    {
        get { return m_PaintKit.CurrentBrush.Size.x; }
        set
        {
            m_PaintKit.CurrentBrush.Size = Vector3.one * value;
            m_PaintKit.CurrentBrush.PointMaxSpacing = m_PaintKit.CurrentBrush.Size / 2;
        }
    }

    public float BrushSharpness { get; set; }
    private Texture2D m_PatternTexture;

    /// <summary>
    /// Read for every painted pixel; only SetPaintData assigns it.
    /// </summary>
    private HairPaintingData m_PaintingData;
    private MeshCollider m_PaintCollider;

    [SerializeField]
    private Slider m_SizeSlider;
    [SerializeField]
    private Slider m_SharpnessSlider;

    private HairSalonRoleControl m_RoleControl;

    protected override void Start()
    {
        base.Start();
        m_RoleControl = GetComponent<HairSalonRoleControl>();
    }
    /// <summary>
    /// Square curve over the slider: 0 gives 10, 0.5 gives 71.5 and 1 gives 256, so small sizes get
    /// more slider travel.
    /// </summary>
    private void OnSizeChanged(float value)
    {
        BrushSize = Mathf.Pow(value, 2) * 246f + 10f;
        Debug.LogError("BrushSize  " + BrushSize);
    }

    /// <summary>
    /// Fourth-power curve: 0.5 gives 0.625 and 1 gives 10. A value of 0 makes every brush alpha
    /// zero, so PaintPixel leaves pixels untouched.
    /// </summary>
    private void OnSharpnessChanged(float value)
    {
        BrushSharpness = Mathf.Pow(value, 4) * 10f;
        Debug.LogError("BrushSharpness  " + BrushSharpness);
    }

    /// <summary>
    /// Setting the same non-null preset again is skipped; otherwise the kit is told to apply its
    /// canvas to the material again.
    /// </summary>
    public void SetPaintData(HairPaintingData data)
    {
        if (m_PaintingData != null && m_PaintingData == data)
        {
            return;
        }

        m_PaintingData = data;
        m_PaintKit.ApplyToTarget();
    }

    public void Init(SkinnedMeshRenderer meshRenderer, int hair_index)
    {
        // RaycastHit.textureCoord is only filled for MeshCollider hits, which is why the hair
        // renderer gets one built from its shared mesh.
        m_PaintCollider = ZenmeNia.TallenorLoad.GetOrAddComponent<MeshCollider>(meshRenderer);
        m_PaintCollider.sharedMesh = meshRenderer.sharedMesh;

        InitPaintKit(meshRenderer.material);

        // The hair number is zero-padded to three digits, so 7 loads girl_hair_007.
        string path = string.Format("role/hair/common/textures/girl_hair_{0:D3}", hair_index);

        Texture2D pattern = Resources.Load<Texture2D>(path);
        // The previously loaded pattern is unloaded only when a different one arrives.
        if(pattern != m_PatternTexture)
        {
            Resources.UnloadAsset(m_PatternTexture);
            m_PatternTexture = pattern;
        }
        m_PaintKit.CurrentPattern = new ZenmeNia.TallenorMakeupPattern(m_PatternTexture, ZenmeNia.TallenorMakeupPattern.FillMode.CanvasArea);
        
    }

    private void InitPaintKit(Material TargetMaterial)
    {

        m_PaintKit = new ZenmeNia.TallenorMakeupPaintKit(TargetMaterial, null);

        Texture2D brush = Resources.Load<Texture2D>(brushAssetPath);
        m_PaintKit.CurrentBrush = new ZenmeNia.TallenorMakeupBrush(brush);
        m_PaintKit.CurrentPaintMask = new ZenmeNia.TallenorMakeupMask(Texture2D.whiteTexture);
        // Every pixel the kit paints is computed by PaintPixel below.
        m_PaintKit.PaintPixelFunc = PaintPixel;

        BrushSharpness = 1;
        m_PaintKit.SetCurrentCanvasLayer(0);

        // The BrushSize setter writes through CurrentBrush, so the brush has to be assigned first.
        BrushSize = 80f;

        BrushSharpness = 2.31f;
    }

    public bool Paint(Vector3 screenPos)
    {

        RaycastHit hit = CCCollider.GetTouchHit();
        Collider touchCollider = hit.collider;
        // A touch that lands on the head or body collider ends the stroke, so hair hidden behind
        // them is not painted through them.
        if(touchCollider == m_RoleControl.HeadCollider || touchCollider == m_RoleControl.BodyCollider)
        {
            m_PaintKit.PaintEnd();
            return false;
        }
        // Only then is the hair collider tested at the screen position; the method returns true
        // only when that test hits.
        hit = CCCollider.GetColliderHit(m_PaintCollider, screenPos);
        if (hit.collider != null)
        {
            m_PaintKit.Paint(hit.textureCoord);
            return true;
        }
        else
        {
            m_PaintKit.PaintEnd();
            return false;
        }
    }

    public void PaintEnd()
    {
        m_PaintKit.PaintEnd();
    }

    /// <summary>
    /// Computes the new pixel in three steps: scale the brush alpha by sharpness, optionally rotate
    /// the pattern's hue to the preset's, then overlay-blend the pattern with the brush mix colour.
    /// </summary>
    private Color32 PaintPixel(Color32 pLayerColor, byte pMaskAlpha, byte pBrushAlpha, Color32 pBrushMixColor, Color32 pPatternColor)
    {
        if (pMaskAlpha == 0) return pLayerColor;

        // NOTE: 颜色加深后
        float realAlpha = pBrushAlpha / 255.0f;
        // With the default sharpness of 2.31, a brush alpha of 100 becomes 231, and any alpha from
        // 111 upward saturates at 255.
        realAlpha *= BrushSharpness;
        realAlpha = Mathf.Clamp01(realAlpha);
        pBrushAlpha = (byte)(realAlpha * 255.0f);
        if (pBrushAlpha == 0) return pLayerColor;

        if (m_PaintingData.replaceHue)
        {
            byte oldAlpha = pPatternColor.a;
            // The hue is normalised by 359, so 36 gives about 0.100; the pattern's own alpha is
            // put back afterwards.
            pPatternColor = ZenmeNia.TallenorColorBlend.ReplaceHue(pPatternColor, m_PaintingData.hue / 359f, m_PaintingData.saturationFix, m_PaintingData.lightFix);
            pPatternColor.a = oldAlpha;
        }

        // Coverage grows by the brush alpha on each pass but never exceeds the pattern's alpha,
        // which also keeps it within a byte: 100 + 200 with a pattern alpha of 255 gives 255.
        int alpha = pLayerColor.a + pBrushAlpha;
        if (alpha > pPatternColor.a)
        {
            alpha = pPatternColor.a;
        }

        // Overlay blend in integer maths: dark pattern channels multiply (100 with 200 gives 156),
        // and light ones screen (200 with 100 gives 255 − 66 = 189).
        pLayerColor.r = (byte)((pPatternColor.r < 128) ? (2 * (pPatternColor.r * pBrushMixColor.r) / 255) : (255 - 2 * (255 - pPatternColor.r) * (255 - pBrushMixColor.r) / 255));
        pLayerColor.g = (byte)((pPatternColor.g < 128) ? (2 * (pPatternColor.g * pBrushMixColor.g) / 255) : (255 - 2 * (255 - pPatternColor.g) * (255 - pBrushMixColor.g) / 255));
        pLayerColor.b = (byte)((pPatternColor.b < 128) ? (2 * (pPatternColor.b * pBrushMixColor.b) / 255) : (255 - 2 * (255 - pPatternColor.b) * (255 - pBrushMixColor.b) / 255));

        pLayerColor.a = (byte)alpha;
        return pLayerColor;
    }
}
