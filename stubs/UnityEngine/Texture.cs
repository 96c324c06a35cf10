// Stand-in for UnityEngine's Texture, Texture2D, Sprite and RenderTexture (Unity does not run here).
// Texture2D keeps real 8-bit pixels (row 0 at the bottom) and reads and writes PNG; a render texture
// and the screen hold blank pixels.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2 }

    public class Texture : Object
    {
        [NonSerialized] internal int m_Width;
        [NonSerialized] internal int m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        [NonSerialized] private Color32[] m_Pixels;
        [NonSerialized] private TextureFormat m_Format;
        private static Texture2D s_White;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored and a single level of pixels is kept, where Unity also allocates the
        /// smaller mip levels when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must not be negative.");
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            m_Pixels = new Color32[width * height];
        }

        public static Texture2D whiteTexture { get { return s_White ?? (s_White = Filled("UnityWhite", new Color32(255, 255, 255, 255))); } }

        private static Texture2D Filled(string name, Color32 c)
        {
            var t = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = name };
            for (int i = 0; i < t.m_Pixels.Length; i++) t.m_Pixels[i] = c;
            return t;
        }

        private Color32 Store(Color32 c)
        {
            if (m_Format == TextureFormat.RGB24) c.a = 255;
            return c;
        }

        private static int Wrap(int i, int n, TextureWrapMode mode)
        {
            if (n <= 0) return 0;
            if (mode == TextureWrapMode.Clamp) return i < 0 ? 0 : i >= n ? n - 1 : i;
            if (mode == TextureWrapMode.Mirror)
            {
                int p = ((i % (2 * n)) + 2 * n) % (2 * n);
                return p < n ? p : 2 * n - 1 - p;
            }
            return ((i % n) + n) % n;
        }

        private Color32 Texel(int x, int y)
        {
            if (m_Pixels.Length == 0) return new Color32(0, 0, 0, 0);
            return m_Pixels[Wrap(y, m_Height, wrapMode) * m_Width + Wrap(x, m_Width, wrapMode)];
        }

        public Color GetPixel(int x, int y) { return Texel(x, y); }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = Store(color);
        }

        // Bilinear between the four texels around (u, v) in normalized coordinates; texel centres lie at (i + 0.5) / size.
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Texel(x0, y0), b = Texel(x0 + 1, y0), c = Texel(x0, y0 + 1), d = Texel(x0 + 1, y0 + 1);
            return Color.Lerp(Color.Lerp(a, b, tx), Color.Lerp(c, d, tx), ty);
        }

        public Color[] GetPixels() { return GetPixels(0, 0, m_Width, m_Height); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) result[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
            return result;
        }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) m_Pixels[(y + j) * m_Width + x + i] = Store(colors[j * blockWidth + i]);
        }

        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

        public void SetPixels32(Color32[] colors) { SetPixels32(0, 0, m_Width, m_Height, colors); }

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) m_Pixels[(y + j) * m_Width + x + i] = Store(colors[j * blockWidth + i]);
        }

        private void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_Width || y + h > m_Height)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + "+" + w + " > " + m_Width + " or " + y + "+" + h + " > " + m_Height + ")");
        }

        // Uploads to the GPU in Unity; the pixels here are already what is shown.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        // Copies from the active render target (the screen or RenderTexture.active), which holds blank pixels.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var target = RenderTexture.active;
            int sw = target != null ? target.width : Screen.width, sh = target != null ? target.height : Screen.height;
            int x0 = (int)source.x, y0 = (int)source.y;
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = x0 + i, sy = y0 + j, dx = destX + i, dy = destY + j;
                    if (sx < 0 || sy < 0 || sx >= sw || sy >= sh || dx < 0 || dy < 0 || dx >= m_Width || dy >= m_Height) continue;
                    m_Pixels[dy * m_Width + dx] = Store(new Color32(0, 0, 0, 0));
                }
            }
        }

        public byte[] EncodeToPNG() { return Png.Encode(m_Width, m_Height, m_Pixels); }

        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        /// <summary>
        /// markNonReadable is ignored, so the pixels stay readable afterwards, where Unity marks
        /// the texture as no longer readable when it is true.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            // Unity's LoadImage also decodes JPG data and PNG files with other colour types,
            // several IDAT chunks or filtered rows; this stub returns false for anything TryDecode
            // refuses, and it skips each row's filter byte as if the row were unfiltered.
            if (!Png.TryDecode(data, out int w, out int h, out var pixels))
            {
                m_Width = m_Height = 8;
                m_Format = TextureFormat.RGBA32;
                m_Pixels = new Color32[64];
                for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = (i / 8 + i % 8) % 2 == 0 ? new Color32(255, 0, 255, 255) : new Color32(0, 0, 0, 255);
                return false;
            }
            m_Width = w;
            m_Height = h;
            if (m_Format != TextureFormat.ARGB32) m_Format = TextureFormat.RGBA32;
            m_Pixels = pixels;
            return true;
        }
    }

    // PNG reading and writing for 8-bit images: writes RGBA; reads grey, RGB, palette, grey+alpha and
    // RGBA (8 bits per channel, or 16 reduced to 8), not interlaced.
    internal static class Png
    {
        private static readonly byte[] s_Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] s_Crc;

        private static uint Crc(byte[] type, byte[] data)
        {
            if (s_Crc == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                s_Crc = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (var b in type) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            foreach (var b in data) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        private static void WriteUInt(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var t = System.Text.Encoding.ASCII.GetBytes(type);
            WriteUInt(s, (uint)data.Length);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            WriteUInt(s, Crc(t, data));
        }

        internal static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var output = new MemoryStream();
            output.Write(s_Signature, 0, s_Signature.Length);
            var header = new MemoryStream();
            WriteUInt(header, (uint)width);
            WriteUInt(header, (uint)height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(output, "IHDR", header.ToArray());
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * 4];
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        var c = pixels[y * width + x];
                        row[1 + x * 4] = c.r; row[2 + x * 4] = c.g; row[3 + x * 4] = c.b; row[4 + x * 4] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            Chunk(output, "IDAT", raw.ToArray());
            Chunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        private static uint ReadUInt(byte[] d, int at) { return (uint)(d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3]); }

        // Reads back what Encode writes (one IDAT of unfiltered 8-bit RGBA rows); anything else is refused.
        internal static bool TryDecode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (data == null || data.Length < 41) return false;
            for (int i = 0; i < 8; i++) if (data[i] != s_Signature[i]) return false;
            if (data[24] != 8 || data[25] != 6 || System.Text.Encoding.ASCII.GetString(data, 37, 4) != "IDAT") return false;
            width = (int)ReadUInt(data, 16);
            height = (int)ReadUInt(data, 20);
            var raw = new MemoryStream();
            try
            {
                using (var z = new ZLibStream(new MemoryStream(data, 41, (int)ReadUInt(data, 33)), CompressionMode.Decompress)) z.CopyTo(raw);
            }
            catch (Exception e) when (e is InvalidDataException || e is ArgumentException) { return false; }
            var bytes = raw.ToArray();
            int stride = 1 + width * 4;
            if (width <= 0 || height <= 0 || bytes.Length < stride * height) return false;
            pixels = new Color32[width * height];
            for (int row = 0; row < height; row++)
            {
                int at = row * stride + 1;
                for (int x = 0; x < width; x++, at += 4)
                {
                    pixels[(height - 1 - row) * width + x] = new Color32(bytes[at], bytes[at + 1], bytes[at + 2], bytes[at + 3]);
                }
            }
            return true;
        }
    }

    public class Sprite : Object
    {
        [NonSerialized] private Texture2D m_Texture;
        [NonSerialized] private Rect m_Rect;

        private Sprite() { }

        /// <summary>
        /// The pivot argument is dropped, where Unity keeps it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) return null;
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                Debug.LogError("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
                return null;
            }
            return new Sprite
            {
                m_Texture = texture,
                m_Rect = rect,
                name = texture.name,
            };
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
    }

    // Nothing is rendered into it: it only has a size.
    public class RenderTexture : Texture
    {
        private static RenderTexture s_Active;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        /// <summary>
        /// depth and format are dropped here, where Unity keeps them as the render texture's depth
        /// and format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
        }

        public static RenderTexture active { get { return s_Active; } set { s_Active = value; } }

        // There is no GPU texture to make: the size is all it holds.
        public bool Create() { return true; }

        /// <summary>
        /// Does nothing, where Unity frees the texture's memory on the GPU.
        /// </summary>
        public void Release() { }
    }
}
