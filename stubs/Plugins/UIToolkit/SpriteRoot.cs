// Stands in for the UI toolkit's sprite base: a quad with size, offset, colour, texture size, UVs and
// clipping, whose mesh is worked out by the overridable Calculate* steps. Nothing is drawn.
using UnityEngine;

public abstract class SpriteRoot : MonoBehaviour
{
	// The sprite's saved state, copied by Instantiate.
	[SerializeField] float _width, _height;
	[SerializeField] Vector3 _offset;
	[SerializeField] Color _color = Color.white;
	Rect3D _clippingRect;
	bool _clipped;

	/// <summary>Size of the texture the UVs refer to, in pixels.</summary>
	[SerializeField] protected Vector2 textureSize = Vector2.one;
	/// <summary>UV rect within the texture (0..1).</summary>
	[SerializeField] protected Rect _uvs = new Rect(0f, 0f, 1f, 1f);
	protected int _numVertices = 4;
	protected int _numTriangles = 2;

	/// <summary>Last mesh worked out by UpdateMesh: local vertices, UVs and triangle indices.</summary>
	public Vector3[] vertices { get; private set; }
	public Vector2[] uvs { get; private set; }
	public int[] triangles { get; private set; }

	protected virtual void Awake()
	{
		AddRenderer();
	}

	/// <summary>The renderer the sprite would draw with; one is added when the object has none.</summary>
	public new Renderer renderer
	{
		get { return AddRenderer(); }
	}

	/// <summary>
	/// The object's renderer, added when it has none. The toolkit's sprites always draw with a material
	/// (their atlas's), whose tint and shader the game changes unchecked, so a renderer without one
	/// gets a blank material.
	/// </summary>
	Renderer AddRenderer()
	{
		Renderer r = GetComponent<Renderer>();
		if (r == null) r = gameObject.AddComponent<MeshRenderer>();
		if (r.sharedMaterial == null) r.sharedMaterial = new Material((Shader)null);
		return r;
	}

	public float width { get { return _width; } set { SetSize(value, _height); } }
	public float height { get { return _height; } set { SetSize(_width, value); } }

	public virtual void SetSize(float w, float h)
	{
		_width = w;
		_height = h;
		UpdateMesh();
	}

	public void SetWidth(float w) { SetSize(w, _height); }

	/// <summary>Local offset of the sprite's centre from its transform.</summary>
	public Vector3 offset { get { return _offset; } set { _offset = value; UpdateMesh(); } }

	/// <summary>Local top-left and bottom-right corners (centre anchor, plus offset).</summary>
	public Vector2 TopLeft { get { return new Vector2(_offset.x - _width / 2f, _offset.y + _height / 2f); } }
	public Vector2 BottomRight { get { return new Vector2(_offset.x + _width / 2f, _offset.y - _height / 2f); } }

	public Color Color { get { return _color; } set { SetColor(value); } }
	public virtual void SetColor(Color c) { _color = c; }

	public virtual void SetTexture(Texture2D tex)
	{
		if (tex != null) textureSize = new Vector2(tex.width, tex.height);
		UpdateMesh();
	}

	public virtual void SetUVs(Rect uv)
	{
		_uvs = uv;
		UpdateMesh();
	}

	/// <summary>World-space rect outside which the sprite is cut off; Unclip removes it.</summary>
	public Rect3D ClippingRect { get { return _clippingRect; } set { _clippingRect = value; _clipped = true; } }
	public void Unclip() { _clipped = false; }

	/// <summary>Works the mesh out again through GetMeshParams and the Calculate* steps.</summary>
	protected void UpdateMesh()
	{
		GetMeshParams();
		Vector3[] v = new Vector3[_numVertices];
		Vector2[] uv = new Vector2[_numVertices];
		int[] t = new int[_numTriangles * 3];
		CalculateVertices(v);
		CalculateUVs(v, uv);
		CalculateTriangles(t);
		vertices = v;
		uvs = uv;
		triangles = t;
	}

	protected virtual void GetMeshParams()
	{
		_numVertices = 4;
		_numTriangles = 2;
	}

	/// <summary>A quad from (0,0) to (width,height), vertex order bottom-left, top-left, top-right, bottom-right.</summary>
	protected virtual void CalculateVertices(Vector3[] verts)
	{
		verts[0] = new Vector3(0f, 0f, 0f);
		verts[1] = new Vector3(0f, _height, 0f);
		verts[2] = new Vector3(_width, _height, 0f);
		verts[3] = new Vector3(_width, 0f, 0f);
	}

	protected virtual void CalculateUVs(Vector3[] verts, Vector2[] uv)
	{
		if (_width * _height == 0f) return;
		for (int i = 0; i < _numVertices; ++i)
			uv[i] = new Vector2(_uvs.x + verts[i].x / _width * _uvs.width, _uvs.y + verts[i].y / _height * _uvs.height);
	}

	protected virtual void CalculateTriangles(int[] tris)
	{
		tris[0] = 0; tris[1] = 1; tris[2] = 2;
		tris[3] = 0; tris[4] = 2; tris[5] = 3;
	}
}
