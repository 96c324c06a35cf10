/*
 * Supplies the fixed catalogue for the face makeup screen: which categories exist, how each one
 * paints onto the head, and the ten items offered in each. Both tables are built lazily and then
 * kept. The category list is built on the first GetCategoryList or GetCategoryData call, and the
 * item dictionary on the first GetItemList call. Category entries get their paint settings from
 * CreatePaintData_PaintTexture, sized by the overridable GetPaintSize. GetGridInfo and
 * GetMaterialProperty are plain lookups that hold no state.
 */
using System;
using System.Collections.Generic;
using ZenmeNia;

using UnityEngine;

namespace Game
{
public class GameMakeupFaceData : ITallenorMakeupData
{
    /// <summary>
    /// Categories in the order the screen receives them; null until InitCategoryData runs.
    /// </summary>
    private List<TallenorMakeupCategoryData> m_CategoryList;

    /// <summary>
    /// Item lists keyed by category; null until InitItemData runs, after which each of the nine
    /// categories built by InitCategoryData has an entry of ten items.
    /// </summary>
    private Dictionary<TallenorMakeupCategory, List<TallenorMakeupItemData>> m_ItemDatas;

    public GameMakeupFaceData()
    {
    }

    /// <summary>
    /// Virtual, so an override that skips the null check also skips the lazy build, and
    /// GetCategoryData sees whatever the override returns. The field itself is returned, so changes
    /// a caller makes to the list persist for every later caller.
    /// </summary>
    public virtual List<TallenorMakeupCategoryData> GetCategoryList()
    {
        if (this.m_CategoryList == null)
        {
            this.InitCategoryData();
        }
        return this.m_CategoryList;
    }

    /// <summary>
    /// Builds the category list on first call, as GetCategoryList does. Returns null when no
    /// category matches.
    /// </summary>
    public virtual TallenorMakeupCategoryData GetCategoryData(TallenorMakeupCategory pCategory)
    {
        foreach (var v in this.GetCategoryList())
        {
            // Returns the first match; InitCategoryData adds each category once, so at most one
            // entry can match.
            if (v.Category == pCategory)
            {
                return v;
            }
        }
        return null;
    }

    /// <summary>
    /// Hands back the cached list itself, so a caller that adds or removes items changes what every
    /// later call sees. A category with no entry gives null rather than an empty list.
    /// </summary>
    public List<TallenorMakeupItemData> GetItemList(TallenorMakeupCategory pCategory)
    {
        if (this.m_ItemDatas == null)
        {
            this.InitItemData();
        }
        if (this.m_ItemDatas.ContainsKey(pCategory))
        {
            return this.m_ItemDatas[pCategory];
        }
        return null;
    }

    /// <summary>
    /// Maps the two extra head layers to shader texture property names; every other layer,
    /// including Head, EyeLash, EyeBrow and Eye, falls through to string.Empty.
    /// </summary>
    public string GetMaterialProperty(TallenorMakeupPaintLayer layer)
    {
        switch (layer)
        {
            case TallenorMakeupPaintLayer.Head_Layer1:
                {
                    return "_LayerTex1";
                }
            case TallenorMakeupPaintLayer.Head_Layer2:
                {
                    return "_LayerTex2";
                }
        }
        return string.Empty;
    }

    /// <summary>
    /// Must run only while m_CategoryList is null: it appends without clearing, so a second run
    /// would list every category twice.
    /// </summary>
    private void InitCategoryData()
    {
        if (this.m_CategoryList == null)
        {
            this.m_CategoryList = new List<TallenorMakeupCategoryData>();
        }
        // One texture-swap instance is shared by eyebrow and eyecolor, so a change made to it
        // through one category shows up in the other.
        TallenorMakeupCategoryPaintData_ChangeTexture swap_type = new TallenorMakeupCategoryPaintData_ChangeTexture();
        // 腮
        TallenorMakeupCategoryData cheek = new TallenorMakeupCategoryData();
        cheek.Category = TallenorMakeupCategory.Cheek;
        cheek.m_IconNormalPath = "Sprite/Category/makeup_icon_cheek_01";
        cheek.m_IconSelectedPath = "Sprite/Category/makeup_icon_cheek_02";
        cheek.m_ItemPrefabsPath = "prefabs/Makeup_Item_Cheek";
        // Cheek paints on the base Head layer with mask path "mask/cheek_mask", paint layer id 0,
        // no colour blending and the face turned to the camera.
        cheek.PaintData = this.CreatePaintData_PaintTexture("cheek", this.GetPaintSize(TallenorMakeupCategory.Cheek), 0, false, true);
        cheek.PaintLayer = TallenorMakeupPaintLayer.Head;
        // 唇油
        TallenorMakeupCategoryData lipgloss = new TallenorMakeupCategoryData();
        lipgloss.Category = TallenorMakeupCategory.Lipgloss;
        lipgloss.m_IconNormalPath = "Sprite/Category/makeup_icon_lipgloss_01";
        lipgloss.m_IconSelectedPath = "Sprite/Category/makeup_icon_lipgloss_02";
        lipgloss.m_ItemPrefabsPath = "prefabs/Makeup_Item_Lipgloss";
        lipgloss.PaintData = this.CreatePaintData_PaintTexture("lipgloss", GetPaintSize(TallenorMakeupCategory.Lipgloss), 0, false, true);
        lipgloss.PaintLayer = TallenorMakeupPaintLayer.Head_Layer1;
        // 唇膏
        TallenorMakeupCategoryData lipstick = new TallenorMakeupCategoryData();
        lipstick.Category = TallenorMakeupCategory.Lipstick;
        lipstick.m_IconNormalPath = "Sprite/Category/makeup_icon_lipstick_01";
        lipstick.m_IconSelectedPath = "Sprite/Category/makeup_icon_lipstick_02";
        lipstick.m_ItemPrefabsPath = "prefabs/Makeup_Item_Lipstick";
        // Lipstick shares Head_Layer1 with lipgloss and painting, the layer that
        // GetMaterialProperty maps to "_LayerTex1".
        lipstick.PaintData = this.CreatePaintData_PaintTexture("lipgloss", GetPaintSize(TallenorMakeupCategory.Lipstick), 0, false, true);
        lipstick.PaintLayer = TallenorMakeupPaintLayer.Head_Layer1;
        // 涂鸦
        TallenorMakeupCategoryData painting = new TallenorMakeupCategoryData();
        painting.Category = TallenorMakeupCategory.Painting;
        painting.m_IconNormalPath = "Sprite/Category/makeup_icon_painting_01";
        painting.m_IconSelectedPath = "Sprite/Category/makeup_icon_painting_02";
        painting.m_ItemPrefabsPath = "prefabs/Makeup_Item_Painting";
        // An empty tag leaves the mask path empty, and paint layer id 1 is used; the size falls to
        // GetPaintSize's 32 by 32 default.
        painting.PaintData = this.CreatePaintData_PaintTexture(string.Empty, GetPaintSize(TallenorMakeupCategory.Painting), 1, false, true);
        painting.PaintLayer = TallenorMakeupPaintLayer.Head_Layer1;
        // 眼影
        TallenorMakeupCategoryData eyeshadow = new TallenorMakeupCategoryData();
        eyeshadow.Category = TallenorMakeupCategory.Eyeshadow;
        eyeshadow.m_IconNormalPath = "Sprite/Category/makeup_icon_eyeshadow_01";
        eyeshadow.m_IconSelectedPath = "Sprite/Category/makeup_icon_eyeshadow_02";
        eyeshadow.m_ItemPrefabsPath = "prefabs/Makeup_Item_EyeShadow";
        // Relies on the optional parameters' defaults (0, false, true), the same values cheek
        // passes explicitly; GetPaintSize gives 40 by 40 here.
        eyeshadow.PaintData = this.CreatePaintData_PaintTexture("Eyeshadow", GetPaintSize(eyeshadow.Category));
        eyeshadow.PaintLayer = TallenorMakeupPaintLayer.Head_Layer2;
        // 眼线
        TallenorMakeupCategoryData eyeline = new TallenorMakeupCategoryData();
        eyeline.Category = TallenorMakeupCategory.Eyeline;
        eyeline.m_IconNormalPath = "Sprite/Category/makeup_icon_eyeline_01";
        eyeline.m_IconSelectedPath = "Sprite/Category/makeup_icon_eyeline_02";
        eyeline.m_ItemPrefabsPath = "prefabs/Makeup_Item_EyeLine";
        // Only the layer id differs from the defaults: it is 1, with no colour blending and the
        // face turned to the camera.
        eyeline.PaintData = CreatePaintData_PaintTexture("Eyeline", GetPaintSize(eyeline.Category),1);
        eyeline.PaintLayer = TallenorMakeupPaintLayer.Head_Layer2;
        // 睫毛
        TallenorMakeupCategoryData eyelash = new TallenorMakeupCategoryData();
        eyelash.Category = TallenorMakeupCategory.Eyelash;
        eyelash.m_IconNormalPath = "Sprite/Category/makeup_icon_eyelash_01";
        eyelash.m_IconSelectedPath = "Sprite/Category/makeup_icon_eyelash_02";
        eyelash.m_ItemPrefabsPath = "prefabs/Makeup_Item_EyeLash";
        eyelash.PaintData = this.CreatePaintData_PaintTexture("Eyelash", this.GetPaintSize(eyelash.Category), 0, false, true);
        eyelash.PaintLayer = TallenorMakeupPaintLayer.EyeLash;
        // 眉毛
        TallenorMakeupCategoryData eyebrow = new TallenorMakeupCategoryData();
        eyebrow.Category = TallenorMakeupCategory.Eyebrow;
        eyebrow.m_IconNormalPath = "Sprite/Category/makeup_icon_eyebrow_01";
        eyebrow.m_IconSelectedPath = "Sprite/Category/makeup_icon_eyebrow_02";
        eyebrow.m_ItemPrefabsPath = "prefabs/Makeup_Item_Eyebrow";
        eyebrow.PaintData = swap_type;
        eyebrow.PaintLayer = TallenorMakeupPaintLayer.EyeBrow;
        // 眼珠/眼睛
        TallenorMakeupCategoryData eyecolor = new TallenorMakeupCategoryData();
        eyecolor.Category = TallenorMakeupCategory.Eyecolor;
        eyecolor.m_IconNormalPath = "Sprite/Category/makeup_icon_eyecolor_01";
        eyecolor.m_IconSelectedPath = "Sprite/Category/makeup_icon_eyecolor_02";
        eyecolor.m_ItemPrefabsPath = "prefabs/Makeup_Item_EyeColor";
        eyecolor.PaintData = swap_type;
        eyecolor.PaintLayer = TallenorMakeupPaintLayer.Eye;
        // Insertion order is the order GetCategoryList returns: the five eye categories first, led
        // by eyeshadow, then cheek, lipgloss, lipstick and painting.
        this.m_CategoryList.Add(eyeshadow); 
        this.m_CategoryList.Add(eyebrow);
        this.m_CategoryList.Add(eyeline);
        this.m_CategoryList.Add(eyelash);
        this.m_CategoryList.Add(eyecolor);
        // 添加其他妆
        this.m_CategoryList.Add(cheek);
        this.m_CategoryList.Add(lipgloss);
        this.m_CategoryList.Add(lipstick);
        this.m_CategoryList.Add(painting);
    }

    /// <summary>
    /// Must run only while m_ItemDatas is null. Dictionary.Add throws ArgumentException on a key
    /// already present, so a second run would fail at Cheek.
    /// </summary>
    private void InitItemData()
    {
        if (this.m_ItemDatas == null)
        {
            this.m_ItemDatas = new Dictionary<TallenorMakeupCategory, List<TallenorMakeupItemData>>();
        }

        // 腮
        List<TallenorMakeupItemData> cheeks = new List<TallenorMakeupItemData>();
        TallenorMakeupItemData _item = new TallenorMakeupItemData();
        // Each category gets m_Index 0 to 9, while file names count 1 to 10 padded to three
        // digits. For example, i = 2 gives "Sprite/cheek/makeup_cheek_003" and
        // "texture/cheek/cheek_003", and i = 9 gives a name ending in "_010".
        for (int i = 0; i < 10; i++)
        {
            _item = new TallenorMakeupItemData();
            _item.m_Index = i;
            _item.Category = TallenorMakeupCategory.Cheek;
            string iconNormalPath = string.Format("Sprite/cheek/makeup_cheek_{0:D3}", i + 1);
            string iconSelectedPath = string.Format("Sprite/cheek/makeup_cheek_shua_{0:D3}", i + 1);
            // Cheek icons come as a pair, normal first and selected second; the lipstick, eyebrow,
            // eyecolor and eyeline items below carry only one icon.
            _item.m_IconPaths = new string[] { iconNormalPath, iconSelectedPath };
            _item.m_TexturePath = string.Format("texture/cheek/cheek_{0:D3}", i + 1);
            cheeks.Add(_item);
        }
        this.m_ItemDatas.Add(TallenorMakeupCategory.Cheek, cheeks);
        // 唇油
        List<TallenorMakeupItemData> lipglosss = new List<TallenorMakeupItemData>();
        for (int i = 0; i < 10; i++)
        {
            _item = new TallenorMakeupItemData();
            _item.m_Index = i;
            _item.Category = TallenorMakeupCategory.Lipgloss;

            string iconNormalPath = string.Format("Sprite/lipgloss/makeup_lipgloss_{0:D3}", i + 1);
            string iconSelectedPath = string.Format("Sprite/lipgloss/makeup_lipgloss_shua_{0:D3}", i + 1);
            _item.m_IconPaths = new string[] { iconNormalPath, iconSelectedPath };
            _item.m_TexturePath = string.Format("texture/lipgloss/lipgloss_{0:D3}", i + 1);
            lipglosss.Add(_item);
        }
        this.m_ItemDatas.Add(TallenorMakeupCategory.Lipgloss, lipglosss);

        // 唇膏
        List<TallenorMakeupItemData> lipsticks = new List<TallenorMakeupItemData>();
        for (int i = 0; i < 10; i++)
        {
            _item = new TallenorMakeupItemData();
            _item.m_Index = i;
            _item.Category = TallenorMakeupCategory.Lipstick;
            string iconPath = string.Format("Sprite/lipstick/makeup_lipstick_{0:D3}", i + 1);
            // A single-entry icon array, unlike the pairs built for cheek and lipgloss.
            _item.m_IconPaths = new string[] { iconPath };
            _item.m_TexturePath = string.Format("texture/lipstick/lipstick_{0:D3}", i + 1);
            lipsticks.Add(_item);
        }
        this.m_ItemDatas.Add(TallenorMakeupCategory.Lipstick, lipsticks);

        // 涂鸦
        List<TallenorMakeupItemData> paintings = new List<TallenorMakeupItemData>();
        for (int i = 0; i < 10; i++)
        {
            _item = new TallenorMakeupItemData();
            _item.m_Index = i;
            _item.Category = TallenorMakeupCategory.Painting;
            string iconNormalPath = string.Format("Sprite/painting/makeup_painting_{0:D3}", i + 1);
            string iconSelectedPath = string.Format("Sprite/painting/makeup_painting_brush_{0:D3}", i + 1);

            _item.m_IconPaths = new string[] { iconNormalPath, iconSelectedPath };
            _item.m_TexturePath = string.Format("texture/painting/painting_{0:D3}", i + 1);
            paintings.Add(_item);
        }
        this.m_ItemDatas.Add(TallenorMakeupCategory.Painting, paintings);

        // 眉毛
        List<TallenorMakeupItemData> eyebrows = new List<TallenorMakeupItemData>();
        for (int i = 0; i < 10; i++)
        {
            _item = new TallenorMakeupItemData();
            _item.m_Index = i;
            _item.Category = TallenorMakeupCategory.Eyebrow;
            string iconPath = string.Format("Sprite/eyebrow/facemorph_eyebrow_{0:D3}", i + 1);
            _item.m_IconPaths = new string[] { iconPath };
            // Lowercase d3 pads integers the same way as D3, so i = 0 still gives "eyebrow_001".
            _item.m_TexturePath = string.Format("texture/eyebrow/eyebrow_{0:d3}", i + 1);
            eyebrows.Add(_item);
        }
        this.m_ItemDatas.Add(TallenorMakeupCategory.Eyebrow, eyebrows);

        // 眼
        List<TallenorMakeupItemData> eyecolors = new List<TallenorMakeupItemData>();
        for (int i = 0; i < 10; i++)
        {
            _item = new TallenorMakeupItemData();
            _item.m_Index = i;
            _item.Category = TallenorMakeupCategory.Eyecolor;
            string iconPath = string.Format("Sprite/eyecolor/facemorph_eyecolor_{0:d3}", i + 1);
            _item.m_IconPaths = new string[] { iconPath };
            // Eyecolor textures sit under "texture/eye/", not under a folder named after the
            // category.
            _item.m_TexturePath = string.Format("texture/eye/eyecolor_{0:d3}", i + 1);
            eyecolors.Add(_item);
        }
        this.m_ItemDatas.Add(TallenorMakeupCategory.Eyecolor, eyecolors);

        // 睫毛
        List<TallenorMakeupItemData> eyelashes = new List<TallenorMakeupItemData>();
        for (int i = 0; i < 10; i++)
        {
            _item = new TallenorMakeupItemData();
            _item.m_Index = i;
            _item.Category = TallenorMakeupCategory.Eyelash;
            string iconNormalPath = string.Format("Sprite/eyelash/eyelash_{0:d3}", i + 1);
            string iconSelectedPath = string.Format("Sprite/eyelash/eyelash_brush_{0:d3}", i + 1);
            _item.m_IconPaths = new string[] { iconNormalPath, iconSelectedPath };
            _item.m_TexturePath = string.Format("texture/eyelash/eyelash_{0:d3}", i + 1);
            eyelashes.Add(_item);
        }
        this.m_ItemDatas.Add(TallenorMakeupCategory.Eyelash, eyelashes);

        //眼线
        List<TallenorMakeupItemData> eyelines = new List<TallenorMakeupItemData>();
        for (int i = 0; i < 10; i++)
        {
            _item = new TallenorMakeupItemData();
            _item.m_Index = i;
            _item.Category = TallenorMakeupCategory.Eyeline;
            string iconNormalPath = string.Format("Sprite/eyeline/makeup_eyeline_{0:d3}", i + 1);
            _item.m_IconPaths = new string[] { iconNormalPath};
            _item.m_TexturePath = string.Format("texture/eyeline/eyeline_{0:d3}", i + 1);
            eyelines.Add(_item);
        }
        this.m_ItemDatas.Add(TallenorMakeupCategory.Eyeline, eyelines);

        //眼影
        List<TallenorMakeupItemData> eyeshadows = new List<TallenorMakeupItemData>();
        for (int i = 0; i < 10; i++)
        {
            _item = new TallenorMakeupItemData();
            _item.m_Index = i;
            _item.Category = TallenorMakeupCategory.Eyeshadow;
            string iconNormalPath = string.Format("Sprite/eyeshadow/makeup_eyeshadow_{0:d3}", i + 1);
            string iconSelectedPath = string.Format("Sprite/eyeshadow/makeup_eyeshadow_shua_{0:d3}", (i + 1));
            _item.m_IconPaths = new string[] { iconNormalPath, iconSelectedPath };
            _item.m_TexturePath = string.Format("texture/eyeshadow/eyeshadow_{0:d3}", i + 1);
            eyeshadows.Add(_item);
        }
        // Orders eyeshadows by m_Index ascending, 0 through 9; the indices are unique, so the
        // result doesn't depend on List.Sort being unstable.
        eyeshadows.Sort((x, y) => { return x.m_Index.CompareTo(y.m_Index); });
        this.m_ItemDatas.Add(TallenorMakeupCategory.Eyeshadow, eyeshadows);
    }

    /// <summary>
    /// Builds a new settings object on each call, and every result uses the brush path
    /// "brush/brush". A tag of "cheek" gives mask path "mask/cheek_mask", while a null or empty tag
    /// gives string.Empty.
    /// </summary>
    protected TallenorMakeupCategoryPaintData_PaintTexture CreatePaintData_PaintTexture(string maskTag, Vector2 brushSize, int paintLayerId = 0, bool blendColor = false, bool faceToCamera = true)
    {
        TallenorMakeupCategoryPaintData_PaintTexture paintData = new TallenorMakeupCategoryPaintData_PaintTexture();

        paintData.paintBrushPath = "brush/brush";
        if (string.IsNullOrEmpty(maskTag))
        {
            paintData.paintMaskPath = string.Empty;
        }
        else
        {
            paintData.paintMaskPath = "mask/" + maskTag + "_mask";
        }
        paintData.paintLayerId = paintLayerId;
        paintData.BrushSize = brushSize;
        paintData.paintBlendColor = blendColor;
        paintData.faceToCameraWhenPaint = faceToCamera;
        return paintData;
    }

    /// <summary>
    /// Virtual and called from InitCategoryData, so an override changes the brush size of every
    /// paint-texture category built there. Eyelash and eyeshadow get 40 by 40; lipgloss, lipstick
    /// and every other category get 32 by 32.
    /// </summary>
    protected virtual Vector2 GetPaintSize(TallenorMakeupCategory category)
    {
        switch (category)
        {
            case TallenorMakeupCategory.Eyelash:
            case TallenorMakeupCategory.Eyeshadow:
                return new Vector2(40f, 40f);

            case TallenorMakeupCategory.Lipgloss:
            case TallenorMakeupCategory.Lipstick:
                return new Vector2(32f, 32f);

            default:
                return new Vector2(32f, 32f);
        }
    }

    /// <summary>
    /// Static and stateless, returning a new GridInfo on each call. Every case pads 25 at top and
    /// bottom and nothing at the sides, uses cells 168 wide and sets no horizontal spacing. Only
    /// cell height and vertical spacing vary, for example 118 high with 20 spacing for lipgloss.
    /// </summary>
    static public GridInfo GetGridInfo(TallenorMakeupCategory category)
    {
        GridInfo info;
        info = new GridInfo();

        switch (category)
        {
            case TallenorMakeupCategory.Eyeline:// 168,115
                info.padding = new RectOffset(0, 0, 25, 25);
                info.cellSize = new Vector2(168f,115f);
                info.spacing = new Vector2(0, 0);
                break;
            case TallenorMakeupCategory.Lipstick://168*135
                info.padding = new RectOffset(0, 0, 25, 25);
                info.cellSize = new Vector2(168f, 135f);
                info.spacing = new Vector2(0, 0);
                break;

            case TallenorMakeupCategory.Lipgloss:
                info.padding = new RectOffset(0, 0, 25, 25);
                info.cellSize = new Vector2(168f, 118f);
                info.spacing = new Vector2(0, 20f);
                break;

            // Cheek, painting and the default case all get 160-high cells with 10 vertical
            // spacing.
            case TallenorMakeupCategory.Cheek:
                info.padding = new RectOffset(0, 0, 25, 25);
                info.cellSize = new Vector2(168, 160);
                info.spacing = new Vector2(0, 10f);
                break;
            case TallenorMakeupCategory.Painting:
                info.padding = new RectOffset(0, 0, 25, 25);
                info.cellSize = new Vector2(168f, 160f);
                info.spacing = new Vector2(0, 10f);
                break;

            default:
                info.padding = new RectOffset(0, 0, 25, 25);
                info.cellSize = new Vector2(168f, 160f);
                info.spacing = new Vector2(0,10f);
                break;
        }
        return info;
    }
}
}
