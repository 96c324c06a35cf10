// Stand-in for UnityEngine's Shader, Material, Mesh and the renderers (Unity does not run here).
// Nothing is drawn: materials keep their properties, renderers their materials, meshes their data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        private Shader() { }

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Any non-empty name yields a shader, made on first request and reused after; Unity
            // returns null for a shader it does not have.
            if (!s_Shaders.TryGetValue(name, out var shader) || shader == null) s_Shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        [NonSerialized] private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        [NonSerialized] private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        [NonSerialized] private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        [NonSerialized] internal Renderer m_InstanceOf;

        public Material(Shader shader)
        {
            this.shader = shader;
            // _Color starts white whatever the shader; Unity takes each property's default from
            // the shader.
            m_Colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            shader = source.shader;
            name = source.name;
            CopyStorage(source);
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        internal virtual void CopyStorage(Material source)
        {
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        // A copy of the same runtime type with its own property storage (Renderer.material).
        internal Material CloneForRenderer(Renderer owner)
        {
            var copy = (Material)CloneShallow();
            copy.CopyStorage(this);
            copy.name = name + " (Instance)";
            copy.m_InstanceOf = owner;
            return copy;
        }

        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        /// <summary>
        /// A missing colour gives transparent black without a message, as the float and texture
        /// getters give 0 and null; Unity logs an error when the material lacks the property.
        /// </summary>
        public Color GetColor(string name) { return m_Colors.TryGetValue(name, out var c) ? c : new Color(0f, 0f, 0f, 0f); }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out var f) ? f : 0f; }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { return m_Textures.TryGetValue(name, out var t) ? t : null; }
    }

    // Substance material: the procedural inputs are kept; nothing is generated from them.
    public class ProceduralMaterial : Material
    {
        [NonSerialized] private Dictionary<string, Color> m_ProceduralColors = new Dictionary<string, Color>();

        public ProceduralMaterial(Shader shader) : base(shader) { }

        internal override void CopyStorage(Material source)
        {
            base.CopyStorage(source);
            if (source is ProceduralMaterial p) m_ProceduralColors = new Dictionary<string, Color>(p.m_ProceduralColors);
        }

        public void SetProceduralColor(string inputName, Color value) { m_ProceduralColors[inputName] = value; }
        public void RebuildTextures() { }
    }

    public class Mesh : Object
    {
        [NonSerialized] internal Vector3[] m_Vertices = new Vector3[0];
        [NonSerialized] internal Vector2[] m_UV = new Vector2[0];
        [NonSerialized] internal int[] m_Triangles = new int[0];
        [NonSerialized] private Bounds m_Bounds;

        public Mesh() { }

        public Bounds bounds { get { return m_Bounds; } }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_UV.Clone(); }
            set
            {
                if (value != null && value.Length != 0 && value.Length != m_Vertices.Length)
                {
                    Debug.LogError("Mesh.uv is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                    return;
                }
                m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone();
            }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                var t = value ?? new int[0];
                if (t.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (var i in t)
                {
                    if (i < 0 || i >= m_Vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                }
                m_Triangles = (int[])t.Clone();
                RecalculateBounds();
            }
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds();
                return;
            }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }
    }

    public class Renderer : Component, IColorTarget
    {
        private bool m_Enabled = true;
        private Material[] m_Materials = new Material[0];

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        private Material Instance(int index)
        {
            var m = m_Materials[index];
            if (m == null || m.m_InstanceOf == this) return m;
            return m_Materials[index] = m.CloneForRenderer(this);
        }

        // Like Unity: the first read replaces the shared material with a copy used only by this renderer.
        public Material material
        {
            get { return m_Materials.Length > 0 ? Instance(0) : null; }
            set { sharedMaterial = value; }
        }

        Color IColorTarget.TargetColor
        {
            get { var m = material; return m != null ? m.color : Color.white; }
            set { var m = material; if (m != null) m.color = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        private Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }
}
