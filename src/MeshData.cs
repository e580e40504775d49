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
		throw new System.NotImplementedException();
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
		throw new System.NotImplementedException();
	}
}
