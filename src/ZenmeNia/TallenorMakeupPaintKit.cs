using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Per-pixel paint rule: the new layer colour from the layer colour, mask and brush alpha, the
    /// colour under the layers and the pattern colour.
    /// </summary>
    public delegate Color32 TallenorPaintPixelFunc(Color32 layerColor, byte maskAlpha, byte brushAlpha, Color32 brushMixColor, Color32 patternColor);

    /// <summary>
    /// Brush stamp: the texture's alpha is the shape, stretched over Size canvas pixels.
    /// </summary>
    public class TallenorMakeupBrush
    {
        public Texture2D Texture;
        public Vector3 Size = Vector3.one * 32f;
        /// <summary>Largest gap between two stamps of one stroke, in canvas pixels.</summary>
        public Vector3 PointMaxSpacing = Vector3.one * 16f;

        public TallenorMakeupBrush(Texture2D texture)
        {
            Texture = texture;
        }
    }

    /// <summary>
    /// UV-space mask: its alpha, stretched over the whole canvas, limits where paint lands.
    /// </summary>
    public class TallenorMakeupMask
    {
        public Texture2D Texture;

        public TallenorMakeupMask(Texture2D texture)
        {
            Texture = texture;
        }
    }

    /// <summary>
    /// The colour the brush reveals; CanvasArea stretches it over the whole canvas.
    /// </summary>
    public class TallenorMakeupPattern
    {
        public enum FillMode { CanvasArea }

        public Texture2D Texture;
        public FillMode Mode;

        public TallenorMakeupPattern(Texture2D texture, FillMode mode)
        {
            Texture = texture;
            Mode = mode;
        }
    }

    /// <summary>
    /// Paints into canvas layers over a material texture: the target texture is the base, layers are
    /// laid over it in id order and the result is written back to the material slot.
    /// </summary>
    public class TallenorMakeupPaintKit
    {
        public TallenorMakeupBrush CurrentBrush;
        public TallenorMakeupMask CurrentPaintMask;
        public TallenorMakeupPattern CurrentPattern;
        public TallenorPaintPixelFunc PaintPixelFunc = DefaultPaintPixel;

        private readonly Material m_Target;
        private readonly string m_Property;
        private readonly Color32[] m_Base;
        private readonly Texture2D m_Output;
        private readonly SortedDictionary<int, Color32[]> m_Layers = new SortedDictionary<int, Color32[]>();
        private readonly int m_Width, m_Height;
        private Color32[] m_Layer;
        private Vector2? m_LastPoint;

        /// <summary>
        /// property is the material texture slot; null or empty means the main texture.
        /// </summary>
        public TallenorMakeupPaintKit(Material target, string property)
        {
            m_Target = target;
            m_Property = string.IsNullOrEmpty(property) ? "_MainTex" : property;
            Texture2D source = target.GetTexture(m_Property) as Texture2D;
            m_Width = source.width;
            m_Height = source.height;
            m_Base = source.GetPixels32();
            m_Output = new Texture2D(m_Width, m_Height, TextureFormat.ARGB32, false) { name = source.name };
        }

        public void SetCurrentCanvasLayer(int id)
        {
            if (!m_Layers.TryGetValue(id, out m_Layer))
            {
                m_Layer = m_Layers[id] = new Color32[m_Width * m_Height];
            }
        }

        /// <summary>
        /// Stamps the brush at a UV point, joined to the stroke's previous point by stamps no more
        /// than PointMaxSpacing apart, then shows the result.
        /// </summary>
        public void Paint(Vector2 uv)
        {
            Vector2 point = new Vector2(uv.x * m_Width, uv.y * m_Height);
            Vector2 from = m_LastPoint ?? point;
            float spacing = Mathf.Max(1f, CurrentBrush.PointMaxSpacing.x);
            int steps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(from, point) / spacing));
            for (int i = m_LastPoint.HasValue ? 1 : 0; i <= steps; i++)
            {
                Vector2 p = Vector2.Lerp(from, point, (float)i / steps);
                Stamp(p.x, p.y, CurrentBrush.Size.x, CurrentBrush.Size.y, CurrentBrush.Texture);
            }
            m_LastPoint = point;
            ApplyToTarget();
        }

        /// <summary>Ends the stroke: the next Paint starts a new one.</summary>
        public void PaintEnd()
        {
            m_LastPoint = null;
        }

        /// <summary>Paints the whole current layer at full brush strength.</summary>
        public void Fill()
        {
            Stamp(m_Width / 2f, m_Height / 2f, m_Width, m_Height, null);
            ApplyToTarget();
        }

        public void ClearLayer(int id)
        {
            Color32[] layer;
            if (m_Layers.TryGetValue(id, out layer))
            {
                Array.Clear(layer, 0, layer.Length);
            }
            ApplyToTarget();
        }

        /// <summary>Lays the layers over the base and writes the result to the target slot.</summary>
        public void ApplyToTarget()
        {
            Color32[] pixels = (Color32[])m_Base.Clone();
            foreach (Color32[] layer in m_Layers.Values)
            {
                for (int i = 0; i < pixels.Length; i++)
                {
                    pixels[i] = Over(layer[i], pixels[i]);
                }
            }
            m_Output.SetPixels32(pixels);
            m_Output.Apply();
            m_Target.SetTexture(m_Property, m_Output);
        }

        private void Stamp(float cx, float cy, float w, float h, Texture2D brush)
        {
            float left = cx - w / 2f, bottom = cy - h / 2f;
            int x0 = Mathf.Max(0, Mathf.FloorToInt(left)), x1 = Mathf.Min(m_Width, Mathf.CeilToInt(left + w));
            int y0 = Mathf.Max(0, Mathf.FloorToInt(bottom)), y1 = Mathf.Min(m_Height, Mathf.CeilToInt(bottom + h));
            Texture2D mask = CurrentPaintMask != null ? CurrentPaintMask.Texture : null;
            Texture2D pattern = CurrentPattern != null ? CurrentPattern.Texture : null;
            for (int y = y0; y < y1; y++)
            {
                float v = (y + 0.5f) / m_Height;
                for (int x = x0; x < x1; x++)
                {
                    float u = (x + 0.5f) / m_Width;
                    byte brushAlpha = brush == null ? (byte)255 : ((Color32)brush.GetPixelBilinear((x + 0.5f - left) / w, (y + 0.5f - bottom) / h)).a;
                    byte maskAlpha = mask == null ? (byte)255 : ((Color32)mask.GetPixelBilinear(u, v)).a;
                    Color32 patternColor = pattern == null ? new Color32(255, 255, 255, 255) : (Color32)pattern.GetPixelBilinear(u, v);
                    int i = y * m_Width + x;
                    m_Layer[i] = PaintPixelFunc(m_Layer[i], maskAlpha, brushAlpha, m_Base[i], patternColor);
                }
            }
        }

        private static Color32 Over(Color32 top, Color32 under)
        {
            if (top.a == 0) return under;
            int wt = top.a * 255, wu = under.a * (255 - top.a), a = wt + wu;
            return new Color32((byte)((top.r * wt + under.r * wu) / a), (byte)((top.g * wt + under.g * wu) / a), (byte)((top.b * wt + under.b * wu) / a), (byte)(a / 255));
        }

        /// <summary>
        /// Alpha builds up with each pass of the brush, up to the pattern's alpha; the colour is the
        /// pattern's.
        /// </summary>
        private static Color32 DefaultPaintPixel(Color32 layer, byte maskAlpha, byte brushAlpha, Color32 mix, Color32 pattern)
        {
            int add = brushAlpha * maskAlpha / 255;
            if (add == 0) return layer;
            pattern.a = (byte)Mathf.Min(pattern.a, layer.a + add);
            return pattern;
        }
    }

    /// <summary>
    /// Colour blends used by the paint rules.
    /// </summary>
    public static class TallenorColorBlend
    {
        /// <summary>
        /// Gives the colour the hue hue01 (0..1), keeping its shading. Saturation and value (HSV) each
        /// go through their fix (x, y, z): v' = y * v^x + z * v * (1 - v), clamped to 0..1.
        /// </summary>
        public static Color32 ReplaceHue(Color32 c, float hue01, Vector3 saturationFix, Vector3 lightFix)
        {
            float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b)) / 255f, min = Mathf.Min(c.r, Mathf.Min(c.g, c.b)) / 255f;
            float s = Fix(max == 0f ? 0f : (max - min) / max, saturationFix), v = Fix(max, lightFix);
            float h = Mathf.Repeat(hue01, 1f) * 6f, chroma = v * s, x = chroma * (1f - Mathf.Abs(h % 2f - 1f)), m = v - chroma;
            float[] rgb = new float[3];
            int sector = (int)h % 6;
            rgb[(sector + 1) / 2 % 3] = chroma;
            rgb[(7 - sector) % 3] = x;
            return new Color32((byte)((rgb[0] + m) * 255f), (byte)((rgb[1] + m) * 255f), (byte)((rgb[2] + m) * 255f), c.a);
        }

        private static float Fix(float value, Vector3 fix)
        {
            return Mathf.Clamp01(fix.y * Mathf.Pow(value, fix.x) + fix.z * value * (1f - value));
        }
    }
}
