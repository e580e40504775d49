/*
 * Rectangular area form reaching from the pivot along local +Z. It has a filled rectangle whose
 * far edge is weighted to a dynamic bone, plus an outline on the static bone. The clip moves that
 * bone's local z from 0 to _radius over the duration. Init sets _radius and _width before
 * base.Init builds the mesh.
 */
using UnityEngine;

public class AOEFormRectangle : AOEFormBase
{
	float _width;
    /// <summary>
    /// Near corners sit at the pivot, weighted to boneIndex0; far corners sit radius ahead,
    /// weighted to boneIndex1. width is the full width, centred on the pivot.
    /// </summary>
    public static SubMeshData CreateRect(Vector3 pivot, float radius, float width, int boneIndex0, int boneIndex1)
    {
        var weight0 = VisualUtils.SingleBoneWeight(boneIndex0);
        var weight1 = VisualUtils.SingleBoneWeight(boneIndex1);

        var data = new SubMeshData();
        float halfWidth = width * 0.5f;

        data.vertices = new Vector3[]
		{
            pivot + new Vector3(halfWidth, 0, 0), pivot + new Vector3(-halfWidth, 0, 0),
            pivot + new Vector3(halfWidth, 0, radius), pivot + new Vector3(-halfWidth, 0, radius),
		};
        data.uvs = new Vector2[]
		{
			new Vector2(0, 0),		new Vector2(1, 0),
			new Vector2(0, 1),		new Vector2(1, 1)
		};
        data.colors = new Color[]
		{
			Color.white, Color.white,
			Color.white, Color.white
		};
        data.weights = new BoneWeight[]
		{
			weight0, weight0,
			weight1, weight1
		};
        data.triangles = new int[]
		{
			0, 1, 2,
			2, 1, 3
		};
        return data;
    }

	public override void Init (Vector3 pivot, Vector3 direction, float duration, ActorFormProfile profile)
	{
		_radius = profile.distance;
		_width 	= profile.width;

		base.Init (pivot, direction, duration, profile);
	}

	protected override void ComposeMeshes ()
	{
		var mesh		= new Mesh();
		mesh.name 		= "SectorForm";
		mesh.hideFlags 	= HideFlags.HideAndDontSave;
		
		var meshData	= new MeshData(true);
		meshData.AddSubmesh(CreateRect(Vector3.zero, _radius, _width, 0, 1));
		// The outline starts and ends at the middle of the near edge, so the open line's ends meet
		// on a straight edge. It uses smoothed corners and bone 0.
		meshData.AddSubmesh(CreateFlatLine(new Vector3[]{
			new Vector3(0, 0.1f, 0),
			new Vector3(-_width * 0.5f, 0.1f, 0),
			new Vector3(-_width * 0.5f, 0.1f, _radius),
			new Vector3(+_width * 0.5f, 0.1f, _radius),
			new Vector3(+_width * 0.5f, 0.1f, 0),
			new Vector3(0, 0.1f, 0),
		}, false, true, borderWidth, 0));
		
		meshData.ComposeMesh(mesh);
		
		var bindposes = new Matrix4x4[2];
		var bones = new Transform[2];
		
		bones[0] = new GameObject("static").transform;
		bones[1] = new GameObject("dynamic").transform;
		VisualUtils.SetupAsBone(bones[0], _transform, Vector3.one);
		// The dynamic bone starts at the far edge; the clip then drives its local z from 0 to
		// _radius.
		VisualUtils.SetupAsBone(bones[1], _transform, new Vector3(0, 0, _radius), Quaternion.identity);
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
		var curve = new AnimationCurve();
		
		curve.AddKey(0.0f, 0.0f);
		curve.AddKey(_duration + float.Epsilon, _radius);
		
		var clip = new AnimationClip();
		
		clip.SetCurve("dynamic", typeof(Transform), "m_LocalPosition.z", curve);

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
