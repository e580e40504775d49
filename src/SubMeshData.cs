using UnityEngine;

/// <summary>
/// Vertices, texture coordinates, colours, bone weights and indices of one part of a generated
/// mesh; the indices are a triangle strip when useTriStrip is set, else a list of triangles.
/// </summary>
public class SubMeshData
{
	public Vector3[] vertices;
	public Vector2[] uvs;
	public Color[] colors;
	public BoneWeight[] weights;
	public int[] triangles;
	public bool useTriStrip;

	/// <summary>
	/// Allocates room for vertexCount vertices and triangleCount triangles.
	/// </summary>
	public void Init(int vertexCount, int triangleCount)
	{
		vertices = new Vector3[vertexCount];
		uvs = new Vector2[vertexCount];
		colors = new Color[vertexCount];
		weights = new BoneWeight[vertexCount];
		triangles = new int[triangleCount * 3];
	}
}
