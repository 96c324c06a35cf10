/*
 * Applies a preset hair shape and dye to a role without player input, using the same pixel rule as
 * the interactive painter. SetHair creates a one-off tool. SetRoleHair asks the role's dress
 * system to add the hair item, and once its models are ready it builds a paint kit on the first
 * renderer's material, picks the colour preset, and stamps one large dab at the centre of UV
 * space. The callback keeps the tool alive until it runs, so nothing else needs to hold a
 * reference to it.
 */
using ZenmeNia;
using Game;
using UnityEngine;
using UnityEngine.UI;
public class HairPaintTool
{

    protected ZenmeNia.TallenorMakeupPaintKit m_PaintKit;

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

    private HairPaintingData m_PaintingData;

    private TallenorRoleEntity m_Role;


    public static void SetHair(TallenorRoleEntity role, int shapeIndex, int colorIndex)
    {
        new HairPaintTool().SetRoleHair(role, shapeIndex, colorIndex);
    }

    public void SetRoleHair(TallenorRoleEntity role, int shapeIndex, int colorIndex)
    {
        m_Role = role;
        TallenorAssetControl assetControl = TallenorRoot.GetInstance<TallenorAssetControl>();
        TallenorDressCategoryHolder categoryHolder = assetControl.ConfigHolder.GetCategoryHolder("hair");
        // shapeIndex is 1-based into the hair category's item list, so 0 or a number beyond the
        // list throws.
        TallenorDressItemHolder itemHolder = categoryHolder.itemHolders[shapeIndex - 1];
        role.Dress.AddDressItem(itemHolder.id, (modelSet) => {
            // Painting can only start in this callback, because the renderer exists only after the
            // dress item has loaded.
            Init(modelSet.ItemRenderers[0], shapeIndex);
            // An out-of-range colorIndex yields null here.
            HairPaintingData data = HairColorData.Instance.GetPaintData(colorIndex);
            SetPaintData(data);
            // One dab at UV (0.5, 0.5) with the 512-wide solid brush set up in InitPaintKit
            // applies the dye in a single step.
            m_PaintKit.Paint(new Vector2(0.5f, 0.5f));
        });
    }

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
        InitPaintKit(meshRenderer.material);

        // Uses the same zero-padded pattern path as the interactive painter: 12 gives
        // girl_hair_012.
        string path = string.Format("role/hair/common/textures/girl_hair_{0:D3}", hair_index);

        Texture2D pattern = Resources.Load<Texture2D>(path);
        if (pattern != m_PatternTexture)
        {
            Resources.UnloadAsset(m_PatternTexture);
            m_PatternTexture = pattern;

            // The kit's pattern is assigned only when a different texture was loaded.
            m_PaintKit.CurrentPattern = new ZenmeNia.TallenorMakeupPattern(m_PatternTexture, ZenmeNia.TallenorMakeupPattern.FillMode.CanvasArea);
        }

    }

    private void InitPaintKit(Material TargetMaterial)
    {

        m_PaintKit = new ZenmeNia.TallenorMakeupPaintKit(TargetMaterial, null);

        // A plain white brush gives full alpha wherever it lands, unlike the textured brush used
        // for interactive painting.
        m_PaintKit.CurrentBrush = new ZenmeNia.TallenorMakeupBrush(Texture2D.whiteTexture);
        m_PaintKit.CurrentPaintMask = new ZenmeNia.TallenorMakeupMask(Texture2D.whiteTexture);
        m_PaintKit.PaintPixelFunc = PaintPixel;

        BrushSharpness = 1;
        m_PaintKit.SetCurrentCanvasLayer(0);

        // A size of 512 gives a point spacing of 256 per axis.
        BrushSize = 512f;

        BrushSharpness = 2.31f;
    }


    /// <summary>
    /// Uses the same rule as HairPaintColorControl.PaintPixel: sharpness-scaled alpha, an optional
    /// hue swap that keeps the pattern alpha, an overlay blend, and coverage capped by the pattern
    /// alpha.
    /// </summary>
    private Color32 PaintPixel(Color32 pLayerColor, byte pMaskAlpha, byte pBrushAlpha, Color32 pBrushMixColor, Color32 pPatternColor)
    {
        if (pMaskAlpha == 0) return pLayerColor;

        // NOTE: 颜色加深后
        float realAlpha = pBrushAlpha / 255.0f;
        realAlpha *= BrushSharpness;
        realAlpha = Mathf.Clamp01(realAlpha);
        // The byte cast truncates: with a sharpness of 2.31, a brush alpha of 50 gives 0.453 × 255
        // = 115.5, stored as 115.
        pBrushAlpha = (byte)(realAlpha * 255.0f);
        if (pBrushAlpha == 0) return pLayerColor;

        if (m_PaintingData.replaceHue)
        {
            byte oldAlpha = pPatternColor.a;
            pPatternColor = ZenmeNia.TallenorColorBlend.ReplaceHue(pPatternColor, m_PaintingData.hue / 359f, m_PaintingData.saturationFix, m_PaintingData.lightFix);
            pPatternColor.a = oldAlpha;
        }

        int alpha = pLayerColor.a + pBrushAlpha;
        if (alpha > pPatternColor.a)
        {
            alpha = pPatternColor.a;
        }

        // For a pattern channel of 127 and a mix of 255, the dark branch gives 254, the largest it
        // can produce, so the cast never wraps.
        pLayerColor.r = (byte)((pPatternColor.r < 128) ? (2 * (pPatternColor.r * pBrushMixColor.r) / 255) : (255 - 2 * (255 - pPatternColor.r) * (255 - pBrushMixColor.r) / 255));
        pLayerColor.g = (byte)((pPatternColor.g < 128) ? (2 * (pPatternColor.g * pBrushMixColor.g) / 255) : (255 - 2 * (255 - pPatternColor.g) * (255 - pBrushMixColor.g) / 255));
        pLayerColor.b = (byte)((pPatternColor.b < 128) ? (2 * (pPatternColor.b * pBrushMixColor.b) / 255) : (255 - 2 * (255 - pPatternColor.b) * (255 - pBrushMixColor.b) / 255));

        pLayerColor.a = (byte)alpha;
        return pLayerColor;
    }
}
