// Stand-in for UnityEngine (core): rendering components: Renderer family, MeshFilter, LODGroup, Light and Camera (real projection maths).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

    // Materials as Unity hands them out: .material/.materials give this renderer its own copies on first use.
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] HashSet<Material> owned = new();
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>
        /// This is only enabled and active in the hierarchy, while Unity reports whether any camera
        /// actually renders the object.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
        public bool staticShadowCaster { get; set; }
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])(value ?? new Material[0]).Clone(); }
        Material Own(int i)
        {
            owned ??= new();
            var m = m_Materials[i];
            if (m == null || owned.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" }; owned.Add(copy); return m_Materials[i] = copy;
        }
        public Material material
        {
            get { if (m_Materials.Length == 0) m_Materials = new Material[] { new Material((Shader)null) { name = "Default-Material" } }; return Own(0); }
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return (Material[])m_Materials.Clone(); }
            set => sharedMaterials = value;
        }
        // World bounds: the mesh bounds (or a unit cube) through the transform.
        public Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>(); var local = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : LocalBounds;
                return Physics.TransformBounds(transform, local);
            }
        }
        protected virtual Bounds LocalBounds => new(Vector3.zero, Vector3.one);
    }



    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh m_Mesh;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        protected override Bounds LocalBounds => m_Mesh != null ? m_Mesh.bounds : base.LocalBounds;
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_Positions = new();
        [SerializeField] float m_StartWidth = 1, m_EndWidth = 1;
        public int positionCount { get => m_Positions.Count; set { while (m_Positions.Count < value) m_Positions.Add(Vector3.zero); if (value >= 0 && m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value); } }
        public float startWidth { get => m_StartWidth; set => m_StartWidth = value; }
        public float endWidth { get => m_EndWidth; set => m_EndWidth = value; }
        public bool useWorldSpace { get; set; } = true;
        public void SetPosition(int index, Vector3 p) { if (index < 0 || index >= m_Positions.Count) { Debug.LogError($"LineRenderer.SetPosition index {index} out of bounds!"); return; } m_Positions[index] = p; }
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPositions(Vector3[] positions) { for (int i = 0; i < positions.Length && i < m_Positions.Count; i++) m_Positions[i] = positions[i]; }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        [NonSerialized] bool instanced;
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; instanced = false; } }
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); instanced = true; }
                else if (!instanced) { var copy = new Mesh { name = m_Mesh.name + " Instance" }; copy.CombineMeshes(new[] { new CombineInstance { mesh = m_Mesh, transform = Matrix4x4.identity } }, false, false); copy.bounds = m_Mesh.bounds; m_Mesh = copy; instanced = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; instanced = true; }
        }
    }

    [Serializable]
    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers) { this.screenRelativeTransitionHeight = screenRelativeTransitionHeight; this.renderers = renderers; fadeTransitionWidth = 0; }
    }

    public class LODGroup : Component
    {
        [SerializeField] LOD[] m_LODs = new LOD[0];
        public bool enabled { get; set; } = true;
        public int lodCount => m_LODs.Length;
        public float size { get; set; } = 1;
        public LOD[] GetLODs() => (LOD[])m_LODs.Clone();
        public void SetLODs(LOD[] lods) => m_LODs = (LOD[])(lods ?? new LOD[0]).Clone();
    }

    public class Light : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_Intensity = 1, m_Range = 10, m_SpotAngle = 30;
        public Color color { get => m_Color; set => m_Color = value; }
        public float intensity { get => m_Intensity; set => m_Intensity = value; }
        public float range { get => m_Range; set => m_Range = value; }
        public float spotAngle { get => m_SpotAngle; set => m_SpotAngle = value; }
        public Rendering.LightShadowResolution shadowResolution { get; set; } = Rendering.LightShadowResolution.FromQualitySettings;
        public Texture cookie { get; set; }
    }

    // Perspective (or orthographic) projection from the transform, over the screen size (or the target texture's).
    public class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60, m_Near = 0.3f, m_Far = 1000, m_OrthographicSize = 5, m_Depth;
        [SerializeField] bool m_Orthographic;
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_Near; set => m_Near = value; }
        public float farClipPlane { get => m_Far; set => m_Far = value; }
        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float depth { get => m_Depth; set => m_Depth = value; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public Rect pixelRect => new(0, 0, pixelWidth, pixelHeight);
        float m_Aspect = -1;
        public float aspect { get => m_Aspect > 0 ? m_Aspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1; set => m_Aspect = value; }
        public void ResetAspect() => m_Aspect = -1;

        static IEnumerable<Camera> Live() => FindObjectsOfType<Camera>().Where(c => c.enabled && c.gameObject.activeInHierarchy);
        /// <summary>
        /// When no live camera is tagged MainCamera this falls back to any live camera, while Unity
        /// returns null in that case.
        /// </summary>
        public static Camera main => Live().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? Live().FirstOrDefault();
        public static Camera[] allCameras => Live().ToArray();

        float TanHalf => MathF.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
        // Camera-local point at the given viewport coordinates and depth along the view direction.
        Vector3 ViewportToLocal(Vector3 vp)
        {
            float nx = vp.x * 2f - 1f, ny = vp.y * 2f - 1f;
            return m_Orthographic ? new Vector3(nx * m_OrthographicSize * aspect, ny * m_OrthographicSize, vp.z) : new Vector3(nx * TanHalf * aspect * vp.z, ny * TanHalf * vp.z, vp.z);
        }
        public Ray ViewportPointToRay(Vector3 vp)
        {
            Vector3 near = transform.position + transform.rotation * ViewportToLocal(new Vector3(vp.x, vp.y, m_Near));
            Vector3 far = transform.position + transform.rotation * ViewportToLocal(new Vector3(vp.x, vp.y, m_Far));
            return new Ray(near, far - near);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
        public Vector3 ViewportToWorldPoint(Vector3 vp) => transform.position + transform.rotation * ViewportToLocal(vp);
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 ScreenToViewportPoint(Vector3 p) => new(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 vp) => new(vp.x * pixelWidth, vp.y * pixelHeight, vp.z);
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            if (m_Orthographic) return new Vector3((l.x / (m_OrthographicSize * aspect) + 1f) * 0.5f, (l.y / m_OrthographicSize + 1f) * 0.5f, l.z);
            float d = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3((l.x / (d * TanHalf * aspect) + 1f) * 0.5f, (l.y / (d * TanHalf) + 1f) * 0.5f, l.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
        public Matrix4x4 projectionMatrix
        {
            get
            {
                var m = new Matrix4x4(); float n = m_Near, f = m_Far;
                if (m_Orthographic) { m.m00 = 1f / (m_OrthographicSize * aspect); m.m11 = 1f / m_OrthographicSize; m.m22 = -2f / (f - n); m.m23 = -(f + n) / (f - n); m.m33 = 1; }
                else { m.m00 = 1f / (TanHalf * aspect); m.m11 = 1f / TanHalf; m.m22 = -(f + n) / (f - n); m.m23 = -2f * f * n / (f - n); m.m32 = -1; }
                return m;
            }
            // Empty in this stub, so an assigned matrix is dropped and the getter keeps building
            // the matrix from the fields, while Unity uses the custom projection until it is
            // reset.
            set { }
        }
    }
}
