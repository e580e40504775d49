// Stand-in for the engine's rendering types (Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer, Light, Material, Shader, Texture, Texture2D, RenderTexture, Mesh, MeshFilter, BoneWeight): they hold their state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material[] _sharedMaterials = new Material[0];
        private bool _instanced;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isVisible => _enabled && gameObject.activeInHierarchy;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int lightmapIndex { get; set; } = -1;

        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        public Material sharedMaterial
        {
            get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set { if (_sharedMaterials.Length == 0) _sharedMaterials = new Material[1]; else _sharedMaterials = (Material[])_sharedMaterials.Clone(); _sharedMaterials[0] = value; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_sharedMaterials.Clone(); }
            set { _sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; _instanced = false; }
        }

        /// <summary>The renderer's own copy of its material, made on first use as the engine does.</summary>
        public Material material
        {
            get { Instance(); return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set { sharedMaterial = value; _instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return (Material[])_sharedMaterials.Clone(); }
            set { sharedMaterials = value; _instanced = true; }
        }

        private void Instance()
        {
            if (_instanced) return;
            _instanced = true;
            for (int i = 0; i < _sharedMaterials.Length; i++)
            {
                Material m = _sharedMaterials[i];
                if (!Object.IsNull(m)) { Material copy = new Material(m); copy.name = m.name + " (Instance)"; _sharedMaterials[i] = copy; }
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public Bounds localBounds { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];
        private float _startWidth = 1f, _endWidth = 1f;
        private Color _startColor = Color.white, _endColor = Color.white;

        public bool useWorldSpace { get; set; } = true;
        public int positionCount { get { return _positions.Length; } set { Array.Resize(ref _positions, Math.Max(0, value)); } }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];
        public void SetWidth(float start, float end) { _startWidth = start; _endWidth = end; }
        public void SetColors(Color start, Color end) { _startColor = start; _endColor = end; }
        public float startWidth { get { return _startWidth; } set { _startWidth = value; } }
        public float endWidth { get { return _endWidth; } set { _endWidth = value; } }
        public Color startColor { get { return _startColor; } set { _startColor = value; } }
        public Color endColor { get { return _endColor; } set { _endColor = value; } }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public int cullingMask { get; set; } = -1;
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        public int maximumLOD { get; set; } = int.MaxValue;
        public bool isSupported => true;

        /// <summary>The shader of that name; the same object each time.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!s_shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; s_shaders[name] = s; }
            return s;
        }

        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Material : Object
    {
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
        private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        internal override void OnCloned()
        {
            Material src = this;
            _colors = new Dictionary<string, Color>(src._colors);
            _floats = new Dictionary<string, float>(src._floats);
            _vectors = new Dictionary<string, Vector4>(src._vectors);
            _textures = new Dictionary<string, Texture>(src._textures);
            _offsets = new Dictionary<string, Vector2>(src._offsets);
            _scales = new Dictionary<string, Vector2>(src._scales);
        }

        public void CopyPropertiesFromMaterial(Material m)
        {
            _colors = new Dictionary<string, Color>(m._colors);
            _floats = new Dictionary<string, float>(m._floats);
            _vectors = new Dictionary<string, Vector4>(m._vectors);
            _textures = new Dictionary<string, Texture>(m._textures);
            _offsets = new Dictionary<string, Vector2>(m._offsets);
            _scales = new Dictionary<string, Vector2>(m._scales);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public bool HasProperty(string name) => _colors.ContainsKey(name) || _floats.ContainsKey(name) || _vectors.ContainsKey(name) || _textures.ContainsKey(name);
        public void SetColor(string name, Color value) => _colors[name] = value;
        public Color GetColor(string name) { Color c; return _colors.TryGetValue(name, out c) ? c : Color.white; }
        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) { float f; return _floats.TryGetValue(name, out f) ? f : 0f; }
        public void SetInt(string name, int value) => _floats[name] = value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetVector(string name, Vector4 value) => _vectors[name] = value;
        public Vector4 GetVector(string name) { Vector4 v; return _vectors.TryGetValue(name, out v) ? v : Vector4.zero; }
        public void SetTexture(string name, Texture value) => _textures[name] = value;
        public Texture GetTexture(string name) { Texture t; return _textures.TryGetValue(name, out t) ? t : null; }
        public void SetTextureOffset(string name, Vector2 value) => _offsets[name] = value;
        public Vector2 GetTextureOffset(string name) { Vector2 v; return _offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
        public void SetTextureScale(string name, Vector2 value) => _scales[name] = value;
        public Vector2 GetTextureScale(string name) { Vector2 v; return _scales.TryGetValue(name, out v) ? v : Vector2.one; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, Default = 7 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public TextureFormat format { get; private set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
            this.readWrite = readWrite;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public RenderTextureReadWrite readWrite { get; set; }
        public bool isCreated { get; private set; }
        public static RenderTexture active { get; set; }

        public bool Create() { isCreated = true; return true; }
        public void Release() { isCreated = false; }
        public bool IsCreated() => isCreated;
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
    }

    public class Mesh : Object
    {
        public Mesh() { name = ""; }

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        private int[][] _subMeshes = { new int[0] };

        /// <summary>Every sub-mesh's triangles, one after the other; setting them makes one sub-mesh.</summary>
        public int[] triangles
        {
            get { List<int> all = new List<int>(); foreach (int[] s in _subMeshes) all.AddRange(s); return all.ToArray(); }
            set { _subMeshes = new[] { value != null ? (int[])value.Clone() : new int[0] }; }
        }

        public int subMeshCount
        {
            get { return _subMeshes.Length; }
            set { int[][] n = new int[Math.Max(1, value)][]; for (int i = 0; i < n.Length; i++) n[i] = i < _subMeshes.Length ? _subMeshes[i] : new int[0]; _subMeshes = n; }
        }

        public int[] GetTriangles(int submesh) => (int[])_subMeshes[submesh].Clone();
        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh >= _subMeshes.Length) subMeshCount = submesh + 1;
            _subMeshes[submesh] = triangles != null ? (int[])triangles.Clone() : new int[0];
        }

        internal override void OnCloned() { _subMeshes = (int[][])_subMeshes.Clone(); }
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public int vertexCount => vertices.Length;
        public Bounds bounds { get; set; }

        public void Clear()
        {
            vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv2 = new Vector2[0];
            colors = new Color[0]; colors32 = new Color32[0]; _subMeshes = new[] { new int[0] }; boneWeights = new BoneWeight[0];
        }

        public void RecalculateBounds()
        {
            Vector3[] v = vertices;
            if (v.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Bounds b = new Bounds(v[0], Vector3.zero);
            foreach (Vector3 p in v) b.Encapsulate(p);
            bounds = b;
        }

    }

    public class MeshFilter : Component
    {
        private Mesh _sharedMesh;
        private bool _instanced;

        public Mesh sharedMesh { get { return _sharedMesh; } set { _sharedMesh = value; _instanced = false; } }
        public Mesh mesh
        {
            get
            {
                if (!_instanced && !Object.IsNull(_sharedMesh)) { _sharedMesh = (Mesh)Object.Instantiate(_sharedMesh); }
                _instanced = true;
                return _sharedMesh;
            }
            set { _sharedMesh = value; _instanced = true; }
        }
    }
}
