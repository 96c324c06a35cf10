using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine;

namespace ZenmeNia
{
    public enum TallenorMakeupCategory
    {
        Cheek,
        Lipgloss,
        Lipstick,
        Painting,
        Eyeshadow,
        Eyeline,
        Eyelash,
        Eyebrow,
        Eyecolor,
    }

    /// <summary>
    /// The texture a category changes: the head's main texture or one of its two layer textures,
    /// the eyelash, the eyebrow or the eyeball texture.
    /// </summary>
    public enum TallenorMakeupPaintLayer
    {
        Head,
        Head_Layer1,
        Head_Layer2,
        EyeLash,
        EyeBrow,
        Eye,
    }

    /// <summary>
    /// PaintTexture: the brush paints the item's texture into a layer; PaintColor: the brush paints
    /// a colour; ChangeTexture: a tap swaps the whole texture.
    /// </summary>
    public enum TallenorMakeupPaintType
    {
        PaintTexture,
        PaintColor,
        ChangeTexture,
    }

    /// <summary>
    /// Names of the face animations.
    /// </summary>
    public static class FaceActionName
    {
        public const string face_eyes_close = "face_eyes_close";
        public const string face_eyes_open = "face_eyes_open";
        public const string face_standby = "face_standby";
        public const string face_stop = "face_stop";
        public const string face_happylook = "face_happylook";
    }

    public class TallenorMakeupCategoryPaintData
    {
        public TallenorMakeupPaintType paintType;
    }

    /// <summary>
    /// Brush, mask (UV space; empty for none), canvas layer of the target texture and brush size in
    /// texture pixels.
    /// </summary>
    public class TallenorMakeupCategoryPaintData_PaintTexture : TallenorMakeupCategoryPaintData
    {
        public string paintBrushPath;
        public string paintMaskPath;
        public int paintLayerId;
        public Vector2 BrushSize;
        public bool paintBlendColor;
        public bool faceToCameraWhenPaint;

        public TallenorMakeupCategoryPaintData_PaintTexture()
        {
            paintType = TallenorMakeupPaintType.PaintTexture;
        }
    }

    public class TallenorMakeupCategoryPaintData_ChangeTexture : TallenorMakeupCategoryPaintData
    {
        public TallenorMakeupCategoryPaintData_ChangeTexture()
        {
            paintType = TallenorMakeupPaintType.ChangeTexture;
        }
    }

    public class TallenorMakeupCategoryData
    {
        public TallenorMakeupCategory Category;
        public string m_IconNormalPath;
        public string m_IconSelectedPath;
        public string m_ItemPrefabsPath;
        public TallenorMakeupCategoryPaintData PaintData;
        public TallenorMakeupPaintLayer PaintLayer;
    }

    /// <summary>
    /// One item: its icons and the texture it paints or swaps in.
    /// </summary>
    public class TallenorMakeupItemData
    {
        public int m_Index;
        public TallenorMakeupCategory Category;
        public string[] m_IconPaths;
        public string m_TexturePath;
    }

    public interface ITallenorMakeupData
    {
        List<TallenorMakeupCategoryData> GetCategoryList();
        TallenorMakeupCategoryData GetCategoryData(TallenorMakeupCategory pCategory);
        List<TallenorMakeupItemData> GetItemList(TallenorMakeupCategory pCategory);
        /// <summary>
        /// The material texture slot of a layer; empty for the main texture.
        /// </summary>
        string GetMaterialProperty(TallenorMakeupPaintLayer layer);
    }

    /// <summary>
    /// The brush tip's screen position while an item of the category is dragged.
    /// </summary>
    public class TallenorMakeupPaintSignal : Signal<Vector2, TallenorMakeupCategory>
    {
    }

    public class TallenorMakeupPaintEndSignal : Signal<TallenorMakeupCategory>
    {
    }

    /// <summary>
    /// The clear tool went over the category's area.
    /// </summary>
    public class MakeupClearSignal : Signal<TallenorMakeupCategory>
    {
    }
}
