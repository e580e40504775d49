using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects submeshes and composes them into one skinned mesh, a submesh each.
/// </summary>
public class MeshData
{
	private bool _useColors;
	private bool _useWeights;
	private List<SubMeshData> _submeshes = new List<SubMeshData>();

	public MeshData(bool useColors) : this(useColors, true)
	{
	}

	public MeshData(bool useColors, bool useWeights)
	{
		_useColors = useColors;
		_useWeights = useWeights;
	}

	public void AddSubmesh(SubMeshData submesh)
	{
		_submeshes.Add(submesh);
	}

	/// <summary>
	/// Adds submesh to the last submesh, so both are drawn with one material.
	/// </summary>
	public void MergeSubmesh(SubMeshData submesh)
	{
		int last = _submeshes.Count - 1;
		SubMeshData target = _submeshes[last];
		var merged = new SubMeshData();
		merged.vertices = Concat(target.vertices, submesh.vertices);
		merged.uvs = Concat(target.uvs, submesh.uvs);
		merged.colors = Concat(target.colors, submesh.colors);
		merged.weights = Concat(target.weights, submesh.weights);
		// The two may be strips that don't join, so both become lists of triangles.
		merged.triangles = Concat(GetTriangleList(target, 0), GetTriangleList(submesh, target.vertices.Length));
		merged.useTriStrip = false;
		_submeshes[last] = merged;
	}

	/// <summary>
	/// Adds a flat square of side 2 * halfSize around center, with the whole texture on it, bound
	/// to one bone.
	/// </summary>
	public void AddSquareQuad(Vector3 center, float halfSize, int boneIndex)
	{
		var data = new SubMeshData();
		data.Init(4, 2);
		data.vertices[0] = center + new Vector3(-halfSize, 0, -halfSize);
		data.vertices[1] = center + new Vector3(halfSize, 0, -halfSize);
		data.vertices[2] = center + new Vector3(-halfSize, 0, halfSize);
		data.vertices[3] = center + new Vector3(halfSize, 0, halfSize);
		data.uvs[0] = new Vector2(0, 0);
		data.uvs[1] = new Vector2(1, 0);
		data.uvs[2] = new Vector2(0, 1);
		data.uvs[3] = new Vector2(1, 1);
		var weight = VisualUtils.SingleBoneWeight(boneIndex);
		for (int i = 0; i < 4; i++)
		{
			data.colors[i] = Color.white;
			data.weights[i] = weight;
		}
		data.triangles = new int[] { 1, 0, 3, 3, 0, 2 };
		AddSubmesh(data);
	}

	/// <summary>
	/// Writes the collected submeshes into mesh.
	/// </summary>
	public void ComposeMesh(Mesh mesh)
	{
		var vertices = new List<Vector3>();
		var uvs = new List<Vector2>();
		var colors = new List<Color>();
		var weights = new List<BoneWeight>();
		var triangles = new List<int[]>();
		foreach (SubMeshData submesh in _submeshes)
		{
			triangles.Add(GetTriangleList(submesh, vertices.Count));
			vertices.AddRange(submesh.vertices);
			uvs.AddRange(submesh.uvs);
			colors.AddRange(submesh.colors);
			weights.AddRange(submesh.weights);
		}

		mesh.vertices = vertices.ToArray();
		mesh.uv = uvs.ToArray();
		if (_useColors)
		{
			mesh.colors = colors.ToArray();
		}
		if (_useWeights)
		{
			mesh.boneWeights = weights.ToArray();
		}
		mesh.subMeshCount = triangles.Count;
		for (int i = 0; i < triangles.Count; i++)
		{
			mesh.SetTriangles(triangles[i], i);
		}
		mesh.RecalculateBounds();
	}

	/// <summary>
	/// The submesh's triangles as a list, with offset added to every index. A strip gives a
	/// triangle for every three indices in a row, every second one turned back so that all face
	/// the same way.
	/// </summary>
	private static int[] GetTriangleList(SubMeshData submesh, int offset)
	{
		int[] indices = submesh.triangles;
		if (!submesh.useTriStrip)
		{
			var list = new int[indices.Length];
			for (int i = 0; i < indices.Length; i++)
			{
				list[i] = indices[i] + offset;
			}
			return list;
		}

		int count = System.Math.Max(0, indices.Length - 2);
		var triangles = new int[count * 3];
		for (int i = 0; i < count; i++)
		{
			bool even = i % 2 == 0;
			triangles[i * 3 + 0] = (even ? indices[i] : indices[i + 1]) + offset;
			triangles[i * 3 + 1] = (even ? indices[i + 1] : indices[i]) + offset;
			triangles[i * 3 + 2] = indices[i + 2] + offset;
		}
		return triangles;
	}

	private static T[] Concat<T>(T[] first, T[] second)
	{
		var result = new T[first.Length + second.Length];
		first.CopyTo(result, 0);
		second.CopyTo(result, first.Length);
		return result;
	}
}
