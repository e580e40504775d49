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

        /// <summary>A copy shares the material it was given and makes its own copy on first use, as the engine does.</summary>
        internal override void OnCloned() { _instanced = false; }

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
        public Bounds localBounds { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public int positionCount { get { return _positions.Length; } set { Array.Resize(ref _positions, Math.Max(0, value)); } }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
    }

    public class Light : Behaviour
    {
        public int cullingMask { get; set; } = -1;
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        /// <summary>The shader of that name; the same object each time.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            // Any non-null name gets a shader here, made on first request and kept, whereas
            // Unity's Shader.Find returns null for a shader it cannot find.
            if (!s_shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; s_shaders[name] = s; }
            return s;
        }
    }

    public class Material : Object
    {
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }

        internal override void OnCloned()
        {
            _colors = new Dictionary<string, Color>(this._colors);
            _floats = new Dictionary<string, float>(this._floats);
            _textures = new Dictionary<string, Texture>(this._textures);
        }

        public void CopyPropertiesFromMaterial(Material m)
        {
            _colors = new Dictionary<string, Color>(m._colors);
            _floats = new Dictionary<string, float>(m._floats);
            _textures = new Dictionary<string, Texture>(m._textures);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string name, Color value) => _colors[name] = value;
        public Color GetColor(string name) { Color c; return _colors.TryGetValue(name, out c) ? c : Color.white; }
        public void SetFloat(string name, float value) => _floats[name] = value;
        public void SetTexture(string name, Texture value) => _textures[name] = value;
        public Texture GetTexture(string name) { Texture t; return _textures.TryGetValue(name, out t) ? t : null; }
    }

    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum RenderTextureReadWrite { Linear = 1 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// Only width and height are kept here, and depth, format and readWrite are ignored,
        /// whereas Unity creates the texture with them.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Nothing is drawn into it, so there is nothing to free.</summary>
        public void Release() { }
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public float weight0 { get; set; }
    }

    public class Mesh : Object
    {
        public Mesh() { name = ""; }

        private int[][] _subMeshes = { new int[0] };

        public int subMeshCount
        {
            get { return _subMeshes.Length; }
            set { int[][] n = new int[Math.Max(1, value)][]; for (int i = 0; i < n.Length; i++) n[i] = i < _subMeshes.Length ? _subMeshes[i] : new int[0]; _subMeshes = n; }
        }

        public int[] GetTriangles(int submesh) => (int[])_subMeshes[submesh].Clone();
        public void SetTriangles(int[] triangles, int submesh) => _subMeshes[submesh] = (int[])triangles.Clone();

        /// <summary>
        /// These properties hand out and keep the very array they were given, so writing into a
        /// returned array changes the mesh, whereas Unity's getters and setters for vertices, uv,
        /// colors and boneWeights copy the array.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];

        /// <summary>The box around the vertices.</summary>
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            Bounds b = new Bounds(); b.SetMinMax(min, max); bounds = b;
        }

        internal override void OnCloned() { _subMeshes = (int[][])_subMeshes.Clone(); }
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public Bounds bounds { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
