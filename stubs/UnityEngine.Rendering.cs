// Stand-in for Unity's rendering and scene components (Renderer, Material, Shader, Texture, Sprite, Camera,
// Light, Canvas, ...): inert holder, not the real library. Nothing is drawn; what the code sets is kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material _sharedMaterial;
        private Material[] _sharedMaterials;
        private bool _materialInstanced;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set
            {
                _sharedMaterial = value;
                _sharedMaterials = null;
                _materialInstanced = false;
            }
        }

        // As in Unity: the first access makes the renderer's own copy of its shared material.
        public Material material
        {
            get
            {
                if (!_materialInstanced)
                {
                    _sharedMaterial = _sharedMaterial != null ? new Material(_sharedMaterial) : new Material((Shader)null);
                    _sharedMaterials = null;
                    _materialInstanced = true;
                }
                return _sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
            }
        }

        public Material[] materials
        {
            get
            {
                Material[] shared = _sharedMaterials;
                if (shared == null)
                {
                    shared = _sharedMaterial != null ? new Material[] { _sharedMaterial } : new Material[0];
                }
                Material[] copies = new Material[shared.Length];
                for (int i = 0; i < shared.Length; i++)
                {
                    copies[i] = shared[i] != null ? new Material(shared[i]) : null;
                }
                _sharedMaterials = copies;
                _sharedMaterial = copies.Length > 0 ? copies[0] : null;
                _materialInstanced = true;
                return (Material[])copies.Clone();
            }
            set
            {
                _sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
                _sharedMaterial = _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null;
                _materialInstanced = true;
            }
        }

        // No cameras are drawn: an enabled renderer on an active object counts as seen.
        public bool isVisible
        {
            get { return _enabled && gameObject != null && gameObject.activeInHierarchy; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        private int[] _triangles = new int[0];

        public Vector2[] uv { get; set; }
        public Vector2[] uv2 { get; set; }
        public Color32[] colors32 { get; set; }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _triangles = new int[0];
            uv = null;
            uv2 = null;
            colors32 = null;
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            _triangles = triangles != null ? (int[])triangles.Clone() : new int[0];
        }

        public void RecalculateNormals()
        {
        }

        public void RecalculateBounds()
        {
        }

        public void MarkDynamic()
        {
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (KeyValuePair<string, float> pair in source._floats)
            {
                _floats[pair.Key] = pair.Value;
            }
            foreach (KeyValuePair<string, Color> pair in source._colors)
            {
                _colors[pair.Key] = pair.Value;
            }
            foreach (KeyValuePair<string, Texture> pair in source._textures)
            {
                _textures[pair.Key] = pair.Value;
            }
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get
            {
                Texture value;
                return _textures.TryGetValue("_MainTex", out value) ? value : null;
            }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string propertyName)
        {
            return _floats.ContainsKey(propertyName) || _colors.ContainsKey(propertyName) || _textures.ContainsKey(propertyName);
        }

        public void SetFloat(string propertyName, float value)
        {
            _floats[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            float value;
            return _floats.TryGetValue(propertyName, out value) ? value : 0f;
        }

        public void SetColor(string propertyName, Color value)
        {
            _colors[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            Color value;
            return _colors.TryGetValue(propertyName, out value) ? value : Color.white;
        }

        public void SetTexture(string propertyName, Texture value)
        {
            _textures[propertyName] = value;
        }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }

        // Nothing is decoded: a PNG's size is read from its header.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.pivot = pivot;
            if (texture != null)
            {
                sprite.name = texture.name;
            }
            return sprite;
        }
    }

    // Plain math: the view is the camera's own transform, screen units are world units scaled by
    // pixelsPerUnit around the screen's centre (orthographic), and depth is the distance along the view axis.
    public class Camera : Behaviour
    {
        private static readonly List<Camera> _cameras = new List<Camera>();

        public Camera()
        {
            _cameras.Add(this);
            fieldOfView = 60f;
            orthographicSize = 5f;
        }

        internal override void ResetCloneState()
        {
            base.ResetCloneState();
            _cameras.Add(this);
        }

        public static Camera main
        {
            get
            {
                foreach (Camera camera in _cameras.ToArray())
                {
                    if (camera == null)
                    {
                        _cameras.Remove(camera);
                        continue;
                    }
                    if (!camera.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public float fieldOfView { get; set; }
        public float orthographicSize { get; set; }
        public float depth { get; set; }

        private float PixelsPerUnit
        {
            get { return orthographicSize > 0f ? Screen.height / (2f * orthographicSize) : 1f; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            return new Vector3(local.x * PixelsPerUnit + Screen.width * 0.5f, local.y * PixelsPerUnit + Screen.height * 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x - Screen.width * 0.5f) / PixelsPerUnit, (position.y - Screen.height * 0.5f) / PixelsPerUnit, position.z);
            return transform.TransformPoint(local);
        }
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }

    public sealed class Light : Behaviour
    {
        public LightShadows shadows { get; set; }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        public Mesh mesh { get; private set; }

        public void SetMesh(Mesh mesh)
        {
            this.mesh = mesh;
        }
    }

    public sealed class RectTransformUtility
    {
        // Overlay canvas: screen point and world point are the same; inside the rectangle's local rect.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            if (rect == null)
            {
                return false;
            }
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public sealed class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }
}
