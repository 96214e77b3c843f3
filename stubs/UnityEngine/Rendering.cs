// Stand-in for the Unity engine (UnityEngine): colliders, renderers, Material, Shader, textures, TextAsset, Camera.
using System;
using System.Text;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_enabled = true;
        public bool enabled { get => m_enabled; set => m_enabled = value; }
    }

    public class BoxCollider : Collider
    {
        Vector3 m_center = Vector3.zero;
        Vector3 m_size = Vector3.one;
        public Vector3 center { get => m_center; set => m_center = value; }
        public Vector3 size { get => m_size; set => m_size = value; }
    }

    public class Renderer : Component
    {
        Material[] m_materials = { };
        string m_sortingLayerName = "Default";
        int m_sortingOrder;

        public string sortingLayerName { get => m_sortingLayerName; set => m_sortingLayerName = value; }
        public int sortingOrder { get => m_sortingOrder; set => m_sortingOrder = value; }

        // Unity gives each renderer its own copy of its first material on first access of `material`.
        public Material material
        {
            get
            {
                // The stored material itself is returned without copying it, so renderers given
                // one shared material see each other's changes; Unity copies the shared material
                // into a per-renderer instance on first access.
                if (m_materials.Length == 0) m_materials = new[] { new Material((Shader)null) };
                return m_materials[0];
            }
            set
            {
                if (m_materials.Length == 0) m_materials = new[] { value };
                else m_materials[0] = value;
            }
        }

        public Material[] materials
        {
            get
            {
                if (m_materials.Length == 0) m_materials = new[] { new Material((Shader)null) };
                return (Material[])m_materials.Clone();
            }
            set => m_materials = value == null ? new Material[0] : (Material[])value.Clone();
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        float m_startWidth = 1f, m_endWidth = 1f;
        public float startWidth { get => m_startWidth; set => m_startWidth = value; }
        public float endWidth { get => m_endWidth; set => m_endWidth = value; }
    }

    public class Material : Object
    {
        Shader m_shader;
        Color m_color = Color.white;
        Texture m_mainTexture;
        Vector2 m_mainTextureOffset = Vector2.zero;

        public Material(Shader shader) { m_shader = shader; name = shader == null ? "Default-Material" : shader.name; }
        internal Material() { }

        public Shader shader { get => m_shader; set => m_shader = value; }
        public Color color { get => m_color; set => m_color = value; }
        public Texture mainTexture { get => m_mainTexture; set => m_mainTexture = value; }

        /// <summary>
        /// Only the _MainTex offset is kept and offsets for other property names are dropped; Unity
        /// stores an offset for each texture property of the material.
        /// </summary>
        public void SetTextureOffset(string propertyName, Vector2 offset) { if (propertyName == "_MainTex") m_mainTextureOffset = offset; }
        /// <summary>
        /// SetFloat ignores its arguments in this stub; Unity writes the value to the named shader
        /// property.
        /// </summary>
        public void SetFloat(string propertyName, float value) { }
    }

    public sealed class Shader : Object
    {
        internal Shader() { }
        /// <summary>
        /// Find never gives null here and makes a new shader for any name; Unity returns null when
        /// no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name ?? "" };
    }

    public class Texture : Object
    {
        int m_width, m_height;
        public virtual int width { get => m_width; set => m_width = value; }
        public virtual int height { get => m_height; set => m_height = value; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        internal Texture2D() { }
    }

    public class TextAsset : Object
    {
        byte[] m_bytes = new byte[0];

        public TextAsset() { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes ?? new byte[0]; }

        public string text => WWW.DecodeText(m_bytes);
        public override string ToString() => text;
    }

    public enum TransparencySortMode
    {
        Default = 0,
        Perspective = 1,
        Orthographic = 2,
    }

    public class Camera : Behaviour
    {
        float m_fieldOfView = 60f, m_near = 0.3f, m_far = 1000f, m_orthographicSize = 5f;
        bool m_orthographic;
        Rect m_rect = new Rect(0f, 0f, 1f, 1f);
        TransparencySortMode m_sortMode;

        public float fieldOfView { get => m_fieldOfView; set => m_fieldOfView = value; }
        public float nearClipPlane { get => m_near; set => m_near = value; }
        public float farClipPlane { get => m_far; set => m_far = value; }
        public Rect rect { get => m_rect; set => m_rect = value; }
        public TransparencySortMode transparencySortMode { get => m_sortMode; set => m_sortMode = value; }
        public float aspect => pixelWidth / Math.Max(1f, pixelHeight);
        public float pixelWidth => Screen.width * m_rect.width;
        public float pixelHeight => Screen.height * m_rect.height;
        public Rect pixelRect => new Rect(m_rect.x * Screen.width, m_rect.y * Screen.height, pixelWidth, pixelHeight);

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
    }
}
