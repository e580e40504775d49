/*
 * Loading helpers for effect prefabs and sound clips, plus point-to-line distance in 3D and 2D.
 */
using UnityEngine;

public static class DungeonUtils
{
    public static GameObject LoadFXPrefab(VFXRef vfxRef)
    {
        if (vfxRef != null)
        {
            return AssetBundlesUtils.LoadPrefab(App.dungeonPath + vfxRef.prefabNameHF);
        }
        return null;
    }

    public static GameObject LoadFXPrefab(string FXID)
    {
        // An empty ID skips the lookup and passes null, so the call returns null.
        return LoadFXPrefab(FXID.Length > 0 ? Reference.Find<VFXRef>(FXID) : null);
    }

    public static AudioClip LoadAudioClip(string clipName)
    {
        return AssetBundlesUtils.Load(App.sfxPath + clipName) as AudioClip;
    }

    public static float LinePointDist(Vector3 A, Vector3 B, Vector3 C)
    {
        // The cross product's magnitude is the parallelogram area; dividing by |B-A| gives the
        // height. Example: A=(0,0,0), B=(2,0,0), C=(1,3,0) gives 6/2 = 3. If A equals B, the
        // divisor is zero.
        float dist = Vector3.Cross(B - A, C - A).magnitude / Mathf.Sqrt(Vector3.Dot(B - A, B - A));

        return dist;
    }

    public static float LinePointDist2D(Vector2 A, Vector2 B, Vector2 C)
    {
        Line2 lineAB = new Segment2(A, B).GetLine();
        // Distance from C to its projection on the infinite line through A and B, not to the
        // segment.
        return (lineAB.ProjectPoint(C) - C).magnitude;
    }
}
