/*
 * Disc-shaped area form: a filled quad sized by _radius, plus a circular border raised 0.1 above
 * it on the static bone. The mesh is skinned to a static and a dynamic bone. Clip "a" scales the
 * dynamic bone from 0 to 1 over the duration; Play starts it along with the timer, and Stop halts
 * both.
 */
using UnityEngine;

public class AOEFormCircle : AOEFormBase
{
	public override void Init (Vector3 pivot, Vector3 direction, float duration, ActorFormProfile profile)
	{
		// Set before base.Init, because Init calls ComposeMeshes, which reads it.
		_radius = profile.distance;
		
		base.Init(pivot, direction, duration, profile);
	}
	
	protected override void ComposeMeshes ()
	{
		var mesh = new Mesh();
		mesh.name = "CircleForm";
		mesh.hideFlags = HideFlags.HideAndDontSave;
		
		var meshData = new MeshData(true);
		
		meshData.AddSquareQuad(Vector3.zero, _radius, 1);
		meshData.AddSubmesh(CreateCircledLine(new Vector3(0, 0.1f, 0), _radius, borderWidth, true, false, 0));
		
		meshData.ComposeMesh(mesh);
		
		var bindposes = new Matrix4x4[2];
		var bones = new Transform[2];
		
		bones[0] = new GameObject("static").transform;
		bones[1] = new GameObject("dynamic").transform;
		VisualUtils.SetupAsBone(bones[0], _transform, Vector3.one);
		VisualUtils.SetupAsBone(bones[1], _transform, Vector3.one);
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
		curve.AddKey(_duration + float.Epsilon, 1.0f);
		
		var clip = new AnimationClip();
		
		// The path "dynamic" must match the name of bone 1 made in ComposeMeshes.
		clip.SetCurve("dynamic", typeof(Transform), "m_LocalScale.x", curve);
		clip.SetCurve("dynamic", typeof(Transform), "m_LocalScale.y", curve);
		clip.SetCurve("dynamic", typeof(Transform), "m_LocalScale.z", curve);
		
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
		_animation.Stop();
	}
}
