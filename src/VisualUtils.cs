using UnityEngine;

/// <summary>
/// Helpers for the skinned meshes of the AOE forms: bone weights, bone setup and bind poses.
/// </summary>
public static class VisualUtils
{
    private const float EPSILON = 1e-4f;

    /// <summary>
    /// True when the vectors differ by no more than a rounding error.
    /// </summary>
    public static bool AlmostEqual(Vector3 a, Vector3 b)
    {
        return (a - b).sqrMagnitude < EPSILON * EPSILON;
    }

    /// <summary>
    /// A weight binding a vertex to one bone only.
    /// </summary>
    public static BoneWeight SingleBoneWeight(int boneIndex)
    {
        BoneWeight weight = new BoneWeight();
        weight.boneIndex0 = boneIndex;
        weight.weight0 = 1f;
        return weight;
    }

    /// <summary>
    /// Makes the bone a child of the parent at its origin, unrotated and of unit scale.
    /// </summary>
    public static void SetupAsBone(Transform bone, Transform parent)
    {
        SetupAsBone(bone, parent, Vector3.zero, Quaternion.identity, Vector3.one);
    }

    /// <summary>
    /// Makes the bone a child of the parent at its origin, unrotated, with this scale.
    /// </summary>
    public static void SetupAsBone(Transform bone, Transform parent, Vector3 scale)
    {
        SetupAsBone(bone, parent, Vector3.zero, Quaternion.identity, scale);
    }

    /// <summary>
    /// Makes the bone a child of the parent at this local position and rotation, of unit scale.
    /// </summary>
    public static void SetupAsBone(Transform bone, Transform parent, Vector3 position, Quaternion rotation)
    {
        SetupAsBone(bone, parent, position, rotation, Vector3.one);
    }

    /// <summary>
    /// Fills the bind poses of the bones as they stand now relative to the mesh root.
    /// </summary>
    public static void GetDefaultBindPoses(Transform[] bones, Transform root, Matrix4x4[] bindposes)
    {
        for (int i = 0; i < bones.Length; i++)
        {
            bindposes[i] = bones[i].worldToLocalMatrix * root.localToWorldMatrix;
        }
    }

    private static void SetupAsBone(Transform bone, Transform parent, Vector3 position, Quaternion rotation, Vector3 scale)
    {
        bone.parent = parent;
        bone.localPosition = position;
        bone.localRotation = rotation;
        bone.localScale = scale;
    }
}
