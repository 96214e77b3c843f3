// Stand-in for the Unity engine (UnityEngine): colliders, renderers, Material, Shader, textures, TextAsset, Camera.
using System;
using System.Text;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_enabled = true;
        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        Vector3 m_center = Vector3.zero;
        Vector3 m_size = Vector3.one;
        public Vector3 center { get => m_center; set => m_center = value; }
        public Vector3 size { get => m_size; set => m_size = value; }
    }

    public class SphereCollider : Collider
    {
        Vector3 m_center = Vector3.zero;
        float m_radius = 0.5f;
        public Vector3 center { get => m_center; set => m_center = value; }
        public float radius { get => m_radius; set => m_radius = value; }
    }

    public class Renderer : Component
    {
        bool m_enabled = true;
        Material[] m_materials = { };
        string m_sortingLayerName = "Default";
        int m_sortingOrder;

        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public bool isVisible => m_enabled && gameObject.activeInHierarchy;
        public string sortingLayerName { get => m_sortingLayerName; set => m_sortingLayerName = value; }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get => m_sortingOrder; set => m_sortingOrder = value; }

        // Unity gives each renderer its own copy of its first material on first access of `material`.
        public Material material
        {
            get
            {
                if (m_materials.Length == 0) m_materials = new[] { new Material((Shader)null) };
                return m_materials[0];
            }
            set
            {
                if (m_materials.Length == 0) m_materials = new[] { value };
                else m_materials[0] = value;
            }
        }

        public Material sharedMaterial { get => material; set => material = value; }

        public Material[] materials
        {
            get
            {
                if (m_materials.Length == 0) m_materials = new[] { new Material((Shader)null) };
                return (Material[])m_materials.Clone();
            }
            set => m_materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        public Material[] sharedMaterials { get => materials; set => materials = value; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        float m_startWidth = 1f, m_endWidth = 1f, m_time = 5f;
        public float startWidth { get => m_startWidth; set => m_startWidth = value; }
        public float endWidth { get => m_endWidth; set => m_endWidth = value; }
        public float time { get => m_time; set => m_time = value; }
    }

    public class LineRenderer : Renderer { }

    public class Material : Object
    {
        Shader m_shader;
        Color m_color = Color.white;
        Texture m_mainTexture;
        Vector2 m_mainTextureOffset = Vector2.zero;
        Vector2 m_mainTextureScale = Vector2.one;
        int m_renderQueue = 2000;

        public Material(Shader shader) { m_shader = shader; name = shader == null ? "Default-Material" : shader.name; }
        public Material(Material source)
        {
            if (source == null) return;
            m_shader = source.m_shader; m_color = source.m_color; m_mainTexture = source.m_mainTexture;
            m_mainTextureOffset = source.m_mainTextureOffset; m_mainTextureScale = source.m_mainTextureScale;
            m_renderQueue = source.m_renderQueue; name = source.name;
        }
        internal Material() { }

        public Shader shader { get => m_shader; set => m_shader = value; }
        public Color color { get => m_color; set => m_color = value; }
        public Texture mainTexture { get => m_mainTexture; set => m_mainTexture = value; }
        public Vector2 mainTextureOffset { get => m_mainTextureOffset; set => m_mainTextureOffset = value; }
        public Vector2 mainTextureScale { get => m_mainTextureScale; set => m_mainTextureScale = value; }
        public int renderQueue { get => m_renderQueue; set => m_renderQueue = value; }

        public void SetTextureOffset(string propertyName, Vector2 offset) { if (propertyName == "_MainTex") m_mainTextureOffset = offset; }
        public Vector2 GetTextureOffset(string propertyName) => propertyName == "_MainTex" ? m_mainTextureOffset : Vector2.zero;
        public void SetTextureScale(string propertyName, Vector2 scale) { if (propertyName == "_MainTex") m_mainTextureScale = scale; }
        public void SetColor(string propertyName, Color c) { if (propertyName == "_Color") m_color = c; }
        public Color GetColor(string propertyName) => propertyName == "_Color" ? m_color : Color.clear;
        public void SetTexture(string propertyName, Texture t) { if (propertyName == "_MainTex") m_mainTexture = t; }
        public Texture GetTexture(string propertyName) => propertyName == "_MainTex" ? m_mainTexture : null;
        public void SetFloat(string propertyName, float value) { }
        public float GetFloat(string propertyName) => 0f;
        public bool HasProperty(string propertyName) => propertyName == "_Color" || propertyName == "_MainTex";
    }

    public sealed class Shader : Object
    {
        internal Shader() { }
        public static Shader Find(string name) => new Shader { name = name ?? "" };
        public bool isSupported => true;
    }

    public class Texture : Object
    {
        int m_width, m_height;
        public virtual int width { get => m_width; set => m_width = value; }
        public virtual int height { get => m_height; set => m_height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        internal Texture2D() { }
        public bool LoadImage(byte[] data) { if (width == 0) { width = 1; height = 1; } return data != null; }
        public void Apply() { }
        public void SetPixel(int x, int y, Color color) { }
        public Color GetPixel(int x, int y) => Color.white;
        public byte[] EncodeToPNG() => new byte[0];
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class TextAsset : Object
    {
        byte[] m_bytes = new byte[0];

        public TextAsset() { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes ?? new byte[0]; }

        public string text => WWW.DecodeText(m_bytes);
        public byte[] bytes => m_bytes;
        public override string ToString() => text;
    }

    public enum TransparencySortMode
    {
        Default = 0,
        Perspective = 1,
        Orthographic = 2,
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public class Camera : Behaviour
    {
        float m_fieldOfView = 60f, m_near = 0.3f, m_far = 1000f, m_orthographicSize = 5f, m_depth;
        bool m_orthographic;
        Rect m_rect = new Rect(0f, 0f, 1f, 1f);
        TransparencySortMode m_sortMode;
        int m_cullingMask = -1;
        Color m_backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        CameraClearFlags m_clearFlags = CameraClearFlags.Skybox;

        public float fieldOfView { get => m_fieldOfView; set => m_fieldOfView = value; }
        public float nearClipPlane { get => m_near; set => m_near = value; }
        public float farClipPlane { get => m_far; set => m_far = value; }
        public bool orthographic { get => m_orthographic; set => m_orthographic = value; }
        public float orthographicSize { get => m_orthographicSize; set => m_orthographicSize = value; }
        public float depth { get => m_depth; set => m_depth = value; }
        public Rect rect { get => m_rect; set => m_rect = value; }
        public TransparencySortMode transparencySortMode { get => m_sortMode; set => m_sortMode = value; }
        public int cullingMask { get => m_cullingMask; set => m_cullingMask = value; }
        public Color backgroundColor { get => m_backgroundColor; set => m_backgroundColor = value; }
        public CameraClearFlags clearFlags { get => m_clearFlags; set => m_clearFlags = value; }
        public float aspect => pixelWidth / Math.Max(1f, pixelHeight);
        public float pixelWidth => Screen.width * m_rect.width;
        public float pixelHeight => Screen.height * m_rect.height;
        public Rect pixelRect => new Rect(m_rect.x * Screen.width, m_rect.y * Screen.height, pixelWidth, pixelHeight);

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.SceneObjects())
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy)
                    {
                        var c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }

        public static Camera[] allCameras => Array.ConvertAll(FindObjectsOfType(typeof(Camera)), o => (Camera)o);

        // Plain mapping: the view is a box around the camera, its half height the orthographic size
        // (for a perspective camera: tan(fov/2) at one unit ahead scaled by the depth in front of the camera).
        float HalfHeightAt(float depthAhead) => m_orthographic ? m_orthographicSize : (float)Math.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad) * Math.Max(depthAhead, 1e-4f);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float hh = HalfHeightAt(v.z), hw = hh * aspect;
            Vector3 local = new Vector3((v.x - 0.5f) * 2f * hw, (v.y - 0.5f) * 2f * hh, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float hh = HalfHeightAt(local.z), hw = hh * aspect;
            return new Vector3(local.x / (2f * hw) + 0.5f, local.y / (2f * hh) + 0.5f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3((s.x - pixelRect.x) / pixelWidth, (s.y - pixelRect.y) / pixelHeight, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth + pixelRect.x, v.y * pixelHeight + pixelRect.y, v.z);
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(s.x, s.y, m_near));
            Vector3 far = ScreenToWorldPoint(new Vector3(s.x, s.y, m_far));
            return new Ray(near, far - near);
        }

        public void Render() { }
    }

    public struct Ray
    {
        Vector3 m_origin, m_direction;
        public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }
        public Vector3 origin { get => m_origin; set => m_origin = value; }
        public Vector3 direction { get => m_direction; set => m_direction = value.normalized; }
        public Vector3 GetPoint(float distance) => m_origin + m_direction * distance;
    }
}
