// Stand-in for UnityEngine (TerrainModule): TerrainData keeps real heightmap, alphamap, hole and tree data; Terrain samples it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct TreeInstance
    {
        public Vector3 position;
        public float widthScale, heightScale, rotation;
        public Color32 color, lightmapColor;
        public int prototypeIndex;
    }

    [Serializable]
    public sealed class TreePrototype
    {
        public GameObject prefab { get; set; }
    }

    public sealed class TerrainLayer : Object
    {
        public Texture2D diffuseTexture { get; set; }
        public Texture2D normalMapTexture { get; set; }
        public Vector2 tileSize { get; set; } = new(15, 15);
        public Vector2 tileOffset { get; set; }
    }

    // Heights are normalised to [0, 1] of size.y and indexed [y, x], alphamaps [y, x, layer], holes [y, x] (true = solid), as Unity does.
    public sealed class TerrainData : Object
    {
        // The arrays live in one block; an Instantiate'd copy shares it until either side writes.
        sealed class Data
        {
            public TerrainData owner; public float[,] heights; public float[,,] alpha; public bool[,] holes; public TreeInstance[] trees;
            public Data Copy(TerrainData o) => new() { owner = o, heights = (float[,])heights.Clone(), alpha = (float[,,])alpha.Clone(), holes = (bool[,])holes.Clone(), trees = (TreeInstance[])trees.Clone() };
        }
        Data d;
        Vector3 m_Size = new(1000, 600, 1000);
        TreePrototype[] m_TreePrototypes = new TreePrototype[0];
        TerrainLayer[] m_Layers = new TerrainLayer[0];

        public TerrainData() { d = new Data { owner = this, heights = new float[33, 33], alpha = NewAlpha(512, 1), holes = NewHoles(32), trees = new TreeInstance[0] }; }
        Data W => d.owner == this ? d : d = d.Copy(this);
        static float[,,] NewAlpha(int res, int layers) { var a = new float[res, res, layers]; if (layers > 0) for (int y = 0; y < res; y++) for (int x = 0; x < res; x++) a[y, x, 0] = 1; return a; }
        static bool[,] NewHoles(int res) { var h = new bool[res, res]; for (int y = 0; y < res; y++) for (int x = 0; x < res; x++) h[y, x] = true; return h; }

        public int heightmapResolution
        {
            get => d.heights.GetLength(0);
            set
            {
                int r = 33; int v = Math.Clamp(value, 33, 4097); while (r < 4097 && Math.Abs(((r - 1) * 2 + 1) - v) <= Math.Abs(r - v)) r = (r - 1) * 2 + 1;
                var w = W; w.heights = new float[r, r]; w.holes = NewHoles(r - 1);
            }
        }
        public int holesResolution => heightmapResolution - 1;
        public Vector3 size { get => m_Size; set => m_Size = value; }
        public Vector3 heightmapScale => new(m_Size.x / (heightmapResolution - 1), m_Size.y, m_Size.z / (heightmapResolution - 1));
        public Bounds bounds => new(m_Size * 0.5f, m_Size);

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            int res = heightmapResolution;
            if (xBase < 0 || yBase < 0 || width < 0 || height < 0 || xBase + width > res || yBase + height > res) throw new ArgumentException("Trying to access out-of-bounds terrain height information.");
            var r = new float[height, width];
            for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) r[y, x] = d.heights[yBase + y, xBase + x];
            return r;
        }
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            var h = W.heights; int res = heightmapResolution;
            if (heights == null) throw new NullReferenceException();
            if (xBase < 0 || yBase < 0 || xBase + heights.GetLength(1) > res || yBase + heights.GetLength(0) > res) throw new ArgumentException("X or Y base out of bounds. Setting up to " + (xBase + heights.GetLength(1)) + "x" + (yBase + heights.GetLength(0)) + " while map size is " + res + "x" + res);
            for (int y = 0; y < heights.GetLength(0); y++) for (int x = 0; x < heights.GetLength(1); x++) h[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
        }
        /// <summary>
        /// The heights are written at once, the same as SetHeights. Unity instead delays the LOD
        /// update until SyncHeightmap.
        /// </summary>
        public void SetHeightsDelayLOD(int xBase, int yBase, float[,] heights) => SetHeights(xBase, yBase, heights);
        /// <summary>
        /// This does nothing here, because SetHeightsDelayLOD already wrote the heights.
        /// </summary>
        public void SyncHeightmap() { }
        public float GetHeight(int x, int y) { int r = heightmapResolution - 1; return d.heights[Math.Clamp(y, 0, r), Math.Clamp(x, 0, r)] * m_Size.y; }
        public float GetInterpolatedHeight(float x, float y)
        {
            int r = heightmapResolution - 1; float fx = Mathf.Clamp01(x) * r, fy = Mathf.Clamp01(y) * r;
            int x0 = Math.Min((int)fx, r - 1), y0 = Math.Min((int)fy, r - 1); float tx = fx - x0, ty = fy - y0; var h = d.heights;
            float a = h[y0, x0] + (h[y0, x0 + 1] - h[y0, x0]) * tx, b = h[y0 + 1, x0] + (h[y0 + 1, x0 + 1] - h[y0 + 1, x0]) * tx;
            return (a + (b - a) * ty) * m_Size.y;
        }
        public Vector3 GetInterpolatedNormal(float x, float y)
        {
            float e = 1f / (heightmapResolution - 1);
            float dx = (GetInterpolatedHeight(x + e, y) - GetInterpolatedHeight(x - e, y)) / (2 * e * m_Size.x);
            float dz = (GetInterpolatedHeight(x, y + e) - GetInterpolatedHeight(x, y - e)) / (2 * e * m_Size.z);
            return new Vector3(-dx, 1, -dz).normalized;
        }
        public float GetSteepness(float x, float y) => Vector3.Angle(GetInterpolatedNormal(x, y), Vector3.up);

        public int alphamapResolution
        {
            get => d.alpha.GetLength(0);
            set => W.alpha = NewAlpha(Math.Clamp(value, 16, 2048), alphamapLayers);
        }
        public int alphamapWidth => alphamapResolution;
        public int alphamapHeight => alphamapResolution;
        public int alphamapLayers => d.alpha.GetLength(2);
        public TerrainLayer[] terrainLayers
        {
            get => (TerrainLayer[])m_Layers.Clone();
            set
            {
                m_Layers = (TerrainLayer[])(value ?? new TerrainLayer[0]).Clone();
                if (m_Layers.Length == alphamapLayers) return;
                int res = alphamapResolution, keep = Math.Min(m_Layers.Length, alphamapLayers); var old = d.alpha; var a = NewAlpha(res, m_Layers.Length);
                if (keep > 0) for (int y = 0; y < res; y++) for (int x = 0; x < res; x++) for (int l = 0; l < keep; l++) a[y, x, l] = old[y, x, l];
                W.alpha = a;
            }
        }
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            int res = alphamapResolution, layers = alphamapLayers;
            if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > res || y + height > res) throw new ArgumentException("Invalid argument for GetAlphaMaps");
            var r = new float[height, width, layers];
            for (int j = 0; j < height; j++) for (int i = 0; i < width; i++) for (int l = 0; l < layers; l++) r[j, i, l] = d.alpha[y + j, x + i, l];
            return r;
        }
        // A map with another layer count resizes the layers (Unity would refuse it).
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            int layers = map.GetLength(2), res = alphamapResolution;
            if (layers != alphamapLayers) { var a = new float[res, res, layers]; for (int j = 0; j < res; j++) for (int i = 0; i < res; i++) for (int l = 0; l < Math.Min(layers, alphamapLayers); l++) a[j, i, l] = d.alpha[j, i, l]; W.alpha = a; }
            var dst = W.alpha;
            for (int j = 0; j < map.GetLength(0); j++) for (int i = 0; i < map.GetLength(1); i++)
                if (y + j >= 0 && x + i >= 0 && y + j < res && x + i < res) for (int l = 0; l < layers; l++) dst[y + j, x + i, l] = map[j, i, l];
        }

        public bool[,] GetHoles(int xBase, int yBase, int width, int height)
        {
            int res = holesResolution; var r = new bool[height, width];
            for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) { int hx = xBase + x, hy = yBase + y; r[y, x] = hx < 0 || hy < 0 || hx >= res || hy >= res || d.holes[hy, hx]; }
            return r;
        }
        public void SetHoles(int xBase, int yBase, bool[,] holes)
        {
            int res = holesResolution; var h = W.holes;
            for (int y = 0; y < holes.GetLength(0); y++) for (int x = 0; x < holes.GetLength(1); x++) { int hx = xBase + x, hy = yBase + y; if (hx >= 0 && hy >= 0 && hx < res && hy < res) h[hy, hx] = holes[y, x]; }
        }

        public TreeInstance[] treeInstances { get => (TreeInstance[])d.trees.Clone(); set => W.trees = (TreeInstance[])(value ?? new TreeInstance[0]).Clone(); }
        public int treeInstanceCount => d.trees.Length;
        public void SetTreeInstances(TreeInstance[] instances, bool snapToHeightmap)
        {
            var t = (TreeInstance[])instances.Clone();
            if (snapToHeightmap) for (int i = 0; i < t.Length; i++) t[i].position.y = GetInterpolatedHeight(t[i].position.x, t[i].position.z) / Math.Max(1e-6f, m_Size.y);
            W.trees = t;
        }
        public TreePrototype[] treePrototypes { get => (TreePrototype[])m_TreePrototypes.Clone(); set => m_TreePrototypes = (TreePrototype[])(value ?? new TreePrototype[0]).Clone(); }
        /// <summary>
        /// This does nothing here. Unity rebuilds its prototype data on this call.
        /// </summary>
        public void RefreshPrototypes() { }
    }

    public sealed class Terrain : Behaviour
    {
        [SerializeField] TerrainData m_TerrainData;
        public TerrainData terrainData { get => m_TerrainData; set => m_TerrainData = value; }
        public bool drawHeightmap { get; set; } = true;
        public bool drawTreesAndFoliage { get; set; } = true;
        public float heightmapPixelError { get; set; } = 5;
        public float basemapDistance { get; set; } = 1000;
        public float treeDistance { get; set; } = 5000;
        public float detailObjectDistance { get; set; } = 80;
        public static Terrain activeTerrain => activeTerrains.FirstOrDefault();
        public static Terrain[] activeTerrains => FindObjectsOfType<Terrain>().Where(t => t.enabled).ToArray();
        public Vector3 GetPosition() => transform.position;
        /// <summary>
        /// This does nothing here.
        /// </summary>
        public void Flush() { }
        // Height of the surface under a world position, above the terrain's own y.
        public float SampleHeight(Vector3 worldPosition)
        {
            if (m_TerrainData == null) return 0;
            var p = worldPosition - transform.position; var s = m_TerrainData.size;
            return m_TerrainData.GetInterpolatedHeight(p.x / s.x, p.z / s.z);
        }
    }
}
