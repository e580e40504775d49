/*
 * Builds and animates a flat circular-sector area marker as a skinned mesh. Init turns the
 * profile's distance and full angle in degrees into a radius and a half-angle in radians.
 * ComposeMeshes builds a filled sector skinned to the dynamic bone and a border line skinned to
 * the heightened bone. It then creates a clip that grows the dynamic bone's scale from 0 to 1 over
 * the duration, so the fill spreads inside a fixed outline; Play and Stop run and halt that clip.
 */
using UnityEngine;

public class AOEFormSector : AOEFormBase {

    private float _angle;

    public static SubMeshData CreateSector(Vector3 center, float radius, float halfAngle, int boneIndex)
    {
        SubMeshData submesh = new SubMeshData();
        float fullAngle = halfAngle * 2;
        // Uses one triangle per roughly two units of arc length (radius times full angle); e.g.
        // radius 4 and halfAngle 0.5 give ceil(4*1/2) = 2 divisions, 3 rim vertices, the centre at
        // index 3 and 2 triangles.
        int divisions = Mathf.CeilToInt(radius * fullAngle / 2f);
        int rimVertexCount = divisions + 1;
        int triangleCount = divisions;
        int centerIndex = rimVertexCount;

        float angle_delta = fullAngle / divisions;
        submesh.Init(rimVertexCount + 1, triangleCount);

        BoneWeight boneWeight = VisualUtils.SingleBoneWeight(boneIndex);

        Vector2 uv_center = new Vector2(0.5f, 0.5f);
        for (int i = 0; i < rimVertexCount; i++)
        {
            // Rim angles run from -halfAngle to +halfAngle, measured from +Z toward +X, so the
            // sector is centred on the local forward axis.
            float d = -halfAngle + angle_delta * i;
            submesh.vertices[i] = center + new Vector3(Mathf.Sin(d), 0, Mathf.Cos(d)) * radius;
            // UVs put the rim on a circle of radius 0.5 around (0.5, 0.5), the centre vertex's UV.
            submesh.uvs[i] = new Vector2(Mathf.Cos(d), Mathf.Sin(d)) * 0.5f + uv_center;
            submesh.colors[i] = Color.white;
            submesh.weights[i] = boneWeight;
        }
        submesh.vertices[centerIndex] = center;
        submesh.uvs[centerIndex] = uv_center;
        submesh.colors[centerIndex] = Color.white;
        submesh.weights[centerIndex] = boneWeight;

        for (int i = 0; i < divisions; i++)
        {
            // Each fan triangle joins the centre to two neighbouring rim vertices, taken in
            // increasing angle order.
            submesh.triangles[i * 3 + 0] = centerIndex;
            submesh.triangles[i * 3 + 1] = i;
            submesh.triangles[i * 3 + 2] = i + 1;
        }
        return submesh;
    }

    public override void Init(Vector3 pivot, Vector3 direction, float duration, ActorFormProfile profile)
    {
        _radius = profile.distance;
        // Stored as a half-angle in radians, the form both sector mesh builders take.
        _angle = profile.angle * Mathf.Deg2Rad / 2f;

        base.Init(pivot, direction, duration, profile);
    }

    protected override void ComposeMeshes()
    {
        Mesh mesh = new Mesh();
        mesh.name = "SectorForm";
        mesh.hideFlags = HideFlags.HideAndDontSave;
        MeshData meshData = new MeshData(true, false);
        meshData.AddSubmesh(CreateSector(Vector3.zero, _radius, _angle, (int) MeshDataBone.dynamic));
        meshData.AddSubmesh(CreateSectorLine(new Vector3(0,0.1f,0), _radius, _angle, borderWidth, true, (int) MeshDataBone.heightened));
        meshData.ComposeMesh(mesh);

        Matrix4x4[] bindposes = new Matrix4x4[2];
        Transform[] bones = new Transform[2];
        bones[(int) MeshDataBone.heightened] = new GameObject("static").transform;
        bones[(int) MeshDataBone.dynamic] = new GameObject("dynamic").transform;
        VisualUtils.SetupAsBone(bones[(int)MeshDataBone.heightened], _transform, Vector3.one);
        VisualUtils.SetupAsBone(bones[(int)MeshDataBone.dynamic], _transform, Vector3.one);
        VisualUtils.GetDefaultBindPoses(bones, _transform, bindposes);
        mesh.bindposes = bindposes;

        _renderer.sharedMesh = mesh;
        _renderer.bones = bones;
        _renderer.sharedMaterials = materials;
        _renderer.localBounds = mesh.bounds;

        CreateAnimation();
    }

    void CreateAnimation()
    {
        AnimationCurve curve = new AnimationCurve();
        curve.AddKey(0f, 0f);
        // Adding float.Epsilon keeps the second key after the first when the duration is zero.
        curve.AddKey(_duration + float.Epsilon, 1f);

        var clip = new AnimationClip();
        // The path must match the bone GameObject named "dynamic" so these curves drive that
        // bone's scale.
        clip.SetCurve("dynamic", typeof(Transform), "m_LocalScale.x", curve);
        clip.SetCurve("dynamic", typeof(Transform), "m_LocalScale.y", curve);
        clip.SetCurve("dynamic", typeof(Transform), "m_LocalScale.z", curve);

        _animation.AddClip(clip, "a");
        _animation.clip = clip;
    }

    public override void Play()
    {
        base.Play();
        _animation.Play("a");
    }

    public override void Stop()
    {
        base.Stop();
        _animation.Stop();
    }
}
