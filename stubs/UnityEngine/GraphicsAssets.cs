// Stand-in for UnityEngine (core): rendering assets: Shader, Material, Mesh, CombineInstance, Texture, Texture2D, RenderTexture, Sprite, Font.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, R8 = 63 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
    public class UnityException : Exception { public UnityException() { } public UnityException(string message) : base(message) { } }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> Ids = new();
        static readonly Dictionary<int, object> Globals = new();
        static readonly Dictionary<string, Shader> Found = new();
        public static int PropertyToID(string name) { lock (Ids) { if (!Ids.TryGetValue(name, out int id)) Ids[name] = id = Ids.Count + 1; return id; } }
        /// <summary>
        /// Any name gives a shader, created and cached on first request, unlike Unity, which
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => Found.TryGetValue(name, out var s) ? s : Found[name] = new Shader { name = name };
        public static void SetGlobalFloat(string name, float v) => Globals[PropertyToID(name)] = v;
        public static void SetGlobalFloat(int id, float v) => Globals[id] = v;
    }

    // Keeps every property set on it, by the id Shader.PropertyToID gives the name.
    public class Material : Object
    {
        [SerializeField] Shader m_Shader;
        [SerializeField] List<int> m_Keys = new(); [SerializeField] List<object> m_Values = new();
        public Material(Shader shader) { m_Shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            m_Shader = source.m_Shader; name = source.name; renderQueue = source.renderQueue;
            m_Keys = new(source.m_Keys); m_Values = new(source.m_Values);
        }
        public Shader shader { get => m_Shader; set => m_Shader = value; }
        public int renderQueue { get; set; } = 2000;
        object Get(int id) { int i = m_Keys.IndexOf(id); return i < 0 ? null : m_Values[i]; }
        void Set(int id, object v) { int i = m_Keys.IndexOf(id); if (i < 0) { m_Keys.Add(id); m_Values.Add(v); } else m_Values[i] = v; }
        /// <summary>
        /// True only for a property that has been set on this material, unlike Unity, which also
        /// reports every property the shader declares.
        /// </summary>
        public bool HasProperty(string name) => m_Keys.Contains(Shader.PropertyToID(name));
        public bool HasProperty(int id) => m_Keys.Contains(id);
        public Color color { get => Get(Shader.PropertyToID("_Color")) is Color c ? c : Color.white; set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetFloat(string name, float v) => Set(Shader.PropertyToID(name), v);
        public void SetFloat(int id, float v) => Set(id, v);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => Get(id) is float f ? f : 0f;
        public void SetColor(string name, Color v) => Set(Shader.PropertyToID(name), v);
        public void SetColor(int id, Color v) => Set(id, v);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int id) => Get(id) is Color c ? c : id == Shader.PropertyToID("_Color") ? Color.white : default;
        public void SetVector(string name, Vector4 v) => Set(Shader.PropertyToID(name), v);
        public void SetVector(int id, Vector4 v) => Set(id, v);
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int id) => Get(id) is Vector4 v ? v : Get(id) is Color c ? (Vector4)c : default;
        public void SetTexture(string name, Texture t) => Set(Shader.PropertyToID(name), t);
        public void SetTexture(int id, Texture t) => Set(id, t);
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int id) => Get(id) as Texture;
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    // Holds real geometry: vertices, normals, uv, and the triangles of each sub-mesh.
    public sealed class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        [SerializeField] Vector2[] m_UV = new Vector2[0];
        [SerializeField] Color[] m_Colors = new Color[0];
        [SerializeField] List<int[]> m_SubMeshes = new() { new int[0] };
        [SerializeField] Bounds m_Bounds;
        public Mesh() { }
        /// <summary>
        /// Always true in this stub, unlike Unity, where an imported mesh can be made unreadable.
        /// </summary>
        public bool isReadable => true;
        public int vertexCount => m_Vertices.Length;
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])m_UV.Clone(); set => m_UV = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])(value ?? new Color[0]).Clone(); }
        public int[] triangles { get => m_SubMeshes.SelectMany(t => t).ToArray(); set { m_SubMeshes = new() { (int[])(value ?? new int[0]).Clone() }; } }
        public int subMeshCount { get => m_SubMeshes.Count; set { while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]); if (value >= 0 && m_SubMeshes.Count > value) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value); } }
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }
        public int[] GetTriangles(int sub) => (int[])m_SubMeshes[sub].Clone();
        public int[] GetIndices(int sub) => GetTriangles(sub);
        public void SetTriangles(int[] t, int sub) { subMeshCount = Math.Max(subMeshCount, sub + 1); m_SubMeshes[sub] = (int[])t.Clone(); }
        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout) { m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_UV = new Vector2[0]; m_Colors = new Color[0]; m_SubMeshes = new() { new int[0] }; m_Bounds = default; }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = default; return; }
            Vector3 mn = m_Vertices[0], mx = m_Vertices[0];
            foreach (var v in m_Vertices) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
            m_Bounds = default; m_Bounds.SetMinMax(mn, mx);
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var t in m_SubMeshes) for (int i = 0; i + 2 < t.Length; i += 3)
            { var f = Vector3.Cross(m_Vertices[t[i + 1]] - m_Vertices[t[i]], m_Vertices[t[i + 2]] - m_Vertices[t[i]]); n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f; }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true);
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) => CombineMeshes(combine, mergeSubMeshes, true);
        /// <summary>
        /// Vertex colors are never carried over: the result always has none. In Unity the colors of
        /// the combined meshes are kept.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var verts = new List<Vector3>(); var norms = new List<Vector3>(); var uvs = new List<Vector2>(); var subs = new List<int[]>();
            foreach (var c in combine)
            {
                if (c.mesh == null) continue;
                int baseIndex = verts.Count; var m = c.transform;
                verts.AddRange(useMatrices ? c.mesh.m_Vertices.Select(v => m.MultiplyPoint3x4(v)) : c.mesh.m_Vertices);
                norms.AddRange(useMatrices ? c.mesh.m_Normals.Select(v => m.MultiplyVector(v).normalized) : c.mesh.m_Normals);
                uvs.AddRange(c.mesh.m_UV);
                var tris = c.subMeshIndex < c.mesh.m_SubMeshes.Count ? c.mesh.m_SubMeshes[c.subMeshIndex] : new int[0];
                subs.Add(tris.Select(i => i + baseIndex).ToArray());
            }
            m_Vertices = verts.ToArray(); m_Normals = norms.Count == verts.Count ? norms.ToArray() : new Vector3[0];
            m_UV = uvs.Count == verts.Count ? uvs.ToArray() : new Vector2[0]; m_Colors = new Color[0];
            m_SubMeshes = mergeSubMeshes ? new() { subs.SelectMany(t => t).ToArray() } : subs.Count > 0 ? subs : new() { new int[0] };
            RecalculateBounds();
        }
    }

    public class Texture : Object
    {
        [SerializeField] protected int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    // Keeps its pixels; raw data is packed by the texture's format (RGB24 three bytes a pixel, RGBA32 four, others float RGBA).
    public sealed class Texture2D : Texture
    {
        [SerializeField] Color[] m_Pixels;
        [SerializeField] TextureFormat m_Format;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipChain flag is ignored and only one level of pixels is kept. In Unity a mip chain
        /// adds levels, which also appear in GetRawTextureData.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { m_Width = width; m_Height = height; m_Format = textureFormat; m_Pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }
        public TextureFormat format => m_Format;
        /// <summary>
        /// Always true in this stub, unlike Unity, where Apply(…, true) or import settings can make
        /// a texture unreadable.
        /// </summary>
        public bool isReadable => true;
        int Wrap(int v, int n) => wrapMode == TextureWrapMode.Clamp ? Math.Clamp(v, 0, n - 1) : ((v % n) + n) % n;
        public Color GetPixel(int x, int y) => m_Width == 0 || m_Height == 0 ? default : m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)];
        /// <summary>
        /// Coordinates outside the texture are silently dropped, unlike Unity, which clamps or
        /// repeats them by the wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = c; }
        public Color[] GetPixels() => (Color[])m_Pixels.Clone();
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var r = new Color[Math.Max(0, w) * Math.Max(0, h)];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++)
                if (x + i >= 0 && y + j >= 0 && x + i < m_Width && y + j < m_Height) r[j * w + i] = m_Pixels[(y + j) * m_Width + x + i];
            return r;
        }
        public void SetPixels(Color[] colors) { if (colors.Length >= m_Pixels.Length) Array.Copy(colors, m_Pixels, m_Pixels.Length); else Debug.LogError("SetPixels called with invalid number of pixels in the array"); }
        public void SetPixels(int x, int y, int w, int h, Color[] colors)
        {
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++)
                if (j * w + i < colors.Length && x + i >= 0 && y + j >= 0 && x + i < m_Width && y + j < m_Height) m_Pixels[(y + j) * m_Width + x + i] = colors[j * w + i];
        }
        /// <summary>
        /// Uploads nothing and changes nothing: the pixels are read straight from the stored array.
        /// In Unity, Apply sends changed pixels to the GPU, and makeNoLongerReadable then stops
        /// reads from the CPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        /// <summary>
        /// Each format not listed here is packed as four floats, 16 bytes a pixel, unlike Unity's
        /// own layout. For example, Unity packs R16 and RGB565 into 2 bytes a pixel.
        /// </summary>
        int BytesPerPixel => m_Format switch { TextureFormat.RGB24 => 3, TextureFormat.RGBA32 or TextureFormat.ARGB32 or TextureFormat.BGRA32 => 4, TextureFormat.Alpha8 or TextureFormat.R8 => 1, _ => 16 };
        public byte[] GetRawTextureData()
        {
            int bpp = BytesPerPixel; var b = new byte[m_Pixels.Length * bpp];
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                var c = m_Pixels[i]; Color32 k = c;
                switch (bpp)
                {
                    case 1: b[i] = m_Format == TextureFormat.Alpha8 ? k.a : k.r; break;
                    case 3: b[i * 3] = k.r; b[i * 3 + 1] = k.g; b[i * 3 + 2] = k.b; break;
                    case 4: if (m_Format == TextureFormat.ARGB32) { b[i * 4] = k.a; b[i * 4 + 1] = k.r; b[i * 4 + 2] = k.g; b[i * 4 + 3] = k.b; } else if (m_Format == TextureFormat.BGRA32) { b[i * 4] = k.b; b[i * 4 + 1] = k.g; b[i * 4 + 2] = k.r; b[i * 4 + 3] = k.a; } else { b[i * 4] = k.r; b[i * 4 + 1] = k.g; b[i * 4 + 2] = k.b; b[i * 4 + 3] = k.a; } break;
                    default: for (int j = 0; j < 4; j++) BitConverter.TryWriteBytes(new Span<byte>(b, i * 16 + j * 4, 4), c[j]); break;
                }
            }
            return b;
        }
        public void LoadRawTextureData(byte[] data)
        {
            int bpp = BytesPerPixel;
            if (data == null || data.Length < m_Pixels.Length * bpp) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < m_Pixels.Length; i++)
                m_Pixels[i] = bpp switch
                {
                    1 => m_Format == TextureFormat.Alpha8 ? new Color32(0, 0, 0, data[i]) : new Color32(data[i], 0, 0, 255),
                    3 => new Color32(data[i * 3], data[i * 3 + 1], data[i * 3 + 2], 255),
                    4 => m_Format == TextureFormat.ARGB32 ? new Color32(data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3], data[i * 4]) : m_Format == TextureFormat.BGRA32 ? new Color32(data[i * 4 + 2], data[i * 4 + 1], data[i * 4], data[i * 4 + 3]) : new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]),
                    _ => new Color(BitConverter.ToSingle(data, i * 16), BitConverter.ToSingle(data, i * 16 + 4), BitConverter.ToSingle(data, i * 16 + 8), BitConverter.ToSingle(data, i * 16 + 12)),
                };
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
        public int depth { get; set; }
        public bool Create() => true;
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture; [SerializeField] Rect m_Rect; [SerializeField] Vector2 m_Pivot; [SerializeField] float m_PixelsPerUnit = 100;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot * new Vector2(rect.width, rect.height), m_PixelsPerUnit = pixelsPerUnit };
        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public float pixelsPerUnit => m_PixelsPerUnit;
        /// <summary>
        /// The box is always centred on the origin, whatever the pivot, unlike Unity, which offsets
        /// the centre by the pivot.
        /// </summary>
        public Bounds bounds => new(Vector3.zero, new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0));
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize { get; set; } = 14;
    }
}
