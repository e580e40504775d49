/*
 * Ring-shaped area form between an inner radius, taken from the profile's deadZone, and the outer
 * radius. CreateRing builds the band as a closed triangle strip, with inner vertices on a static
 * bone and outer vertices on a dynamic one. ComposeMeshes adds border circles at both radii. The
 * clip scales the dynamic bone from innerRadius/radius up to 1 over the duration.
 */
using UnityEngine;

public class AOEFormRing : AOEFormBase
{
	float _innerRadius;

    public static SubMeshData CreateRing(Vector3 pivot, float innerRadius, float outerRadius, int boneIndex0, int boneIndex1)
    {
        var weight0 = VisualUtils.SingleBoneWeight(boneIndex0);
        var weight1 = VisualUtils.SingleBoneWeight(boneIndex1);

        var data = new SubMeshData();

        // Uses the same side count as CreateCircledLine, ceil(outerRadius × π). Vertices alternate
        // outer (even) and inner (odd) at each angle. The index list is 0..2n-1 followed by 0 and
        // 1 to close the strip, so it needs (nSides + 1) × 2 slots.
        int nSides = Mathf.CeilToInt(outerRadius * 2 * Mathf.PI * 0.5f);
        data.Init(nSides * 2, (nSides + 1) * 2);
        for (int i = 0; i < nSides; ++i)
        {
            float angle = 2 * Mathf.PI / nSides * i;

            var dir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));

            int p1 = i * 2 + 1;
            int p2 = i * 2;

            data.vertices[p1] = new Vector3(dir.x * innerRadius, 0, dir.y * innerRadius);
            data.vertices[p2] = new Vector3(dir.x * outerRadius, 0, dir.y * outerRadius);

			// UVs map onto a disc centred at (0.5, 0.5): outer vertices at radius 0.5 and inner
			// ones at 0.05, whatever the real radii.
			data.uvs[p1] = dir * 0.1f * 0.5f + new Vector2(0.5f, 0.5f);
			data.uvs[p2] = dir * 0.5f + new Vector2(0.5f, 0.5f);

			data.colors[p1] = Color.white;
			data.colors[p2] = Color.white;
			
            data.weights[p1] = weight0;
            data.weights[p2] = weight1;
        }

        data.useTriStrip = true;
        for (int i = 0; i < nSides * 2; ++i)
        {
            data.triangles[i] = i;
        }
        data.triangles[nSides * 2] = 0;
        data.triangles[nSides * 2 + 1] = 1;
        return data;
    }

	public override void Init (Vector3 pivot, Vector3 direction, float duration, ActorFormProfile profile)
	{
		_radius 		= profile.distance;
		_innerRadius 	= profile.deadZone;
		
		base.Init(pivot, direction, duration, profile);
	}
	
	protected override void ComposeMeshes ()
	{
		var mesh = new Mesh();
		mesh.name = "RingForm";
		mesh.hideFlags = HideFlags.HideAndDontSave;
		
		var meshData = new MeshData(true);
		
		meshData.AddSubmesh(CreateRing(Vector3.zero, _innerRadius, _radius, 0, 1));
		// Both borders are on bone 0, so the clip leaves them fixed. The inner one is unflipped
		// and the outer one flipped.
		meshData.AddSubmesh(CreateCircledLine(new Vector3(0, 0.1f, 0), _innerRadius, borderWidth, false, false, 0));
        meshData.MergeSubmesh(CreateCircledLine(new Vector3(0, 0.1f, 0), _radius, borderWidth, true, false, 0));

		meshData.ComposeMesh(mesh);
		
		var bindposes = new Matrix4x4[2];
		var bones = new Transform[2];
		
		bones[0] = new GameObject("static").transform;
		bones[1] = new GameObject("dynamic").transform;
		VisualUtils.SetupAsBone(bones[0], _transform);
		VisualUtils.SetupAsBone(bones[1], _transform);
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
		
		// The starting scale is the ratio of the radii: deadZone 2 and distance 8 give 0.25. The
		// path "dynamic" must match bone 1's name.
		curve.AddKey(0.0f, _innerRadius / _radius);
		curve.AddKey(_duration - float.Epsilon, 1.0f);
		
		var clip = new AnimationClip();
		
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
	}
}
