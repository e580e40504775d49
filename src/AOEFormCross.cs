/*
 * Cross-shaped area form whose four arms grow out from the pivot. CreateCross builds the filled
 * cross, with each arm's tip weighted to its own bone. ComposeMeshes adds a smoothed outline on
 * the static bone and places the four tip bones at _radius along ±Z and ±X. CreateAnimation then
 * drives those bones from 0 to ±_radius over the duration. Init must set _radius and _width before
 * base.Init builds the mesh.
 */
using UnityEngine;

public class AOEFormCross : AOEFormBase
{
	float _width;

	/// <summary>
	/// Seventeen vertices: the pivot, then four arms (+Z, +X, -Z, -X) of four vertices each, two
	/// inner corners and two tips. Inner corners shared by neighbouring arms are duplicated, so
	/// each arm keeps its own UVs and weights. boneIndices needs five entries: entry 0 for the
	/// pivot and inner corners, entries 1 to 4 for each arm's tips in that order.
	/// </summary>
	private static SubMeshData CreateCross (Vector3 pivot, float radius, float width, int[] boneIndices)
	{
		var weights = new BoneWeight[boneIndices.Length];
		for (int i = 0; i < boneIndices.Length; i++)
		{
			weights[i] = VisualUtils.SingleBoneWeight(boneIndices[i]);
		}

		var data		= new SubMeshData();
		float halfWidth = width * 0.5f;

		data.vertices = new Vector3[]{
			pivot,
			pivot + new Vector3(-halfWidth, 0, halfWidth),
			pivot + new Vector3(-halfWidth, 0, halfWidth + radius),
			pivot + new Vector3(halfWidth, 0, halfWidth + radius),
			pivot + new Vector3(halfWidth, 0, halfWidth),
			pivot + new Vector3(halfWidth, 0, halfWidth),
			pivot + new Vector3(halfWidth + radius, 0, halfWidth),
			pivot + new Vector3(halfWidth + radius, 0, -halfWidth),
			pivot + new Vector3(+halfWidth, 0, -halfWidth),
			pivot + new Vector3(+halfWidth, 0, -halfWidth),
			pivot + new Vector3(+halfWidth, 0, -halfWidth - radius),
			pivot + new Vector3(-halfWidth, 0, -halfWidth - radius),
			pivot + new Vector3(-halfWidth, 0, -halfWidth),
			pivot + new Vector3(-halfWidth, 0, -halfWidth),
			pivot + new Vector3(-halfWidth - radius, 0, -halfWidth),
			pivot + new Vector3(-halfWidth - radius, 0, halfWidth),
			pivot + new Vector3(-halfWidth, 0, halfWidth)
		};
		data.uvs = new Vector2[]{
			new Vector2(0.5f, 0),
			new Vector2(0, 0.5f),	new Vector2(0, 1),	new Vector2(1, 1), new Vector2(1, 0.5f),
			new Vector2(0, 0.5f),	new Vector2(0, 1),	new Vector2(1, 1), new Vector2(1, 0.5f),
			new Vector2(0, 0.5f),	new Vector2(0, 1),	new Vector2(1, 1), new Vector2(1, 0.5f),
			new Vector2(0, 0.5f),	new Vector2(0, 1),	new Vector2(1, 1), new Vector2(1, 0.5f)
		};
		data.colors = new Color[]{
			Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white,
			Color.white, Color.white,
			Color.white, Color.white, Color.white, Color.white, Color.white, Color.white
		};
		data.weights = new BoneWeight[]{
			weights[0], weights[0], weights[1], weights[1], weights[0], weights[0], weights[2], weights[2],
			weights[0], weights[0], weights[3], weights[3], weights[0], weights[0], weights[4], weights[4], weights[0]
		};
		// Per arm: one triangle from the pivot to the two inner corners, then two triangles for
		// the arm's quad.
		data.triangles = new int[]{
			0, 1, 4,
			1, 2, 3,
			1, 3, 4,
			
			0, 5, 8,
			5, 6, 7,
			5, 7, 8,
			
			0, 9,12,
			9,10,11,
			9,11,12,
			
			0,13,16,
			13,14,15,
			13,15,16
		};
		return data;
	}

	public override void Init (Vector3 pivot, Vector3 direction, float duration, ActorFormProfile profile)
	{
		_radius = profile.distance;
		_width = profile.width;

		base.Init (pivot, direction, duration, profile);
	}

	protected override void ComposeMeshes ()
	{
		var mesh = new Mesh();
		mesh.name = "SectorForm";
		mesh.hideFlags = HideFlags.HideAndDontSave;
		
		var meshData = new MeshData(true);
		var cross = CreateCross(Vector3.zero, _radius, _width, new int[]{0, 1, 2, 3, 4});

		// Traces the cross's perimeter through its corner vertices only. It starts and ends midway
		// along the +Z-facing edge of the -X arm, so the open line's ends sit on a straight edge.
		var linePoints = new Vector3[]{
			(cross.vertices[1] + cross.vertices[15]) * 0.5f,
			cross.vertices[1],
			cross.vertices[2],
			cross.vertices[3],
			cross.vertices[4],
			cross.vertices[6],
			cross.vertices[7],
			cross.vertices[8],
			cross.vertices[10],
			cross.vertices[11],
			cross.vertices[12],
			cross.vertices[14],
			cross.vertices[15],
			(cross.vertices[1] + cross.vertices[15]) * 0.5f,
		};
		// Lifts the outline to 0.1, above the fill at height 0.
		for (int i = 0; i < linePoints.Length; i++)
		{
			linePoints[i].y = 0.1f;
		}

		meshData.AddSubmesh(cross);
		// Open line with smoothed corners, all on bone 0, which the clip never moves.
		meshData.AddSubmesh(CreateFlatLine(linePoints, false, true, borderWidth, 0));

		meshData.ComposeMesh(mesh);
		
		var bindposes = new Matrix4x4[5];
		var bones = new Transform[5];
		
		bones[0] = new GameObject("static").transform;
		bones[1] = new GameObject("dynamic1").transform;
		bones[2] = new GameObject("dynamic2").transform;
		bones[3] = new GameObject("dynamic3").transform;
		bones[4] = new GameObject("dynamic4").transform;
		VisualUtils.SetupAsBone(bones[0], _transform);
		// Tip bones sit at the arm ends; the clip drives their local positions from 0 out to these
		// values.
		VisualUtils.SetupAsBone(bones[1], _transform, new Vector3(0, 0, _radius), Quaternion.identity);
		VisualUtils.SetupAsBone(bones[2], _transform, new Vector3(_radius, 0, 0), Quaternion.identity);
		VisualUtils.SetupAsBone(bones[3], _transform, new Vector3(0, 0, -_radius), Quaternion.identity);
		VisualUtils.SetupAsBone(bones[4], _transform, new Vector3(-_radius, 0, 0), Quaternion.identity);
		VisualUtils.GetDefaultBindPoses(bones, _transform, bindposes);
	
		mesh.bindposes = bindposes;
		
		_renderer.sharedMesh = mesh;
		_renderer.bones = bones;
		_renderer.sharedMaterials = materials;
		_renderer.localBounds = mesh.bounds;
		
		CreateAnimation();
	}

	void CreateAnimation ()
	{
		// curve1 runs 0 → _radius for the +Z and +X bones, and curve2 runs 0 → -_radius for the -Z
		// and -X bones. The curve paths must match the bone names given in ComposeMeshes.
		var curve1 = new AnimationCurve();
		curve1.AddKey(0.0f, 0.0f);
		curve1.AddKey(_duration + float.Epsilon, _radius);

		var curve2 = new AnimationCurve();
		curve2.AddKey(0.0f, 0.0f);
		curve2.AddKey(_duration + float.Epsilon, -_radius);
		
		var clip = new AnimationClip();
		
		clip.SetCurve("dynamic1", typeof(Transform), "m_LocalPosition.z", curve1);
		clip.SetCurve("dynamic2", typeof(Transform), "m_LocalPosition.x", curve1);
		clip.SetCurve("dynamic3", typeof(Transform), "m_LocalPosition.z", curve2);
		clip.SetCurve("dynamic4", typeof(Transform), "m_LocalPosition.x", curve2);
		
		_animation.AddClip(clip, "a");
		
		_animation.clip = clip;
	}
	
	public override void Play ()
	{
		base.Play();
		_animation.Play("a");
	}
	
	public override void Stop ()
	{
		base.Stop();
	}
}
