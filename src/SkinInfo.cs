/*
 * On Awake, logs the submesh count and the triangle index lists of this object's mesh. It prefers
 * a SkinnedMeshRenderer's mesh over a MeshFilter's.
 */
using System.Text;
using UnityEngine;

public class SkinInfo : MonoBehaviour
{
    void Awake ()
    {
        var renderer = GetComponent<SkinnedMeshRenderer>();
        var mesh = GetComponent<MeshFilter>();

        if (renderer == null && mesh == null)
            return;

        Mesh actualMesh = renderer != null ? renderer.sharedMesh : mesh.sharedMesh;

        if (actualMesh == null)
            return;

        Debug.Log( actualMesh.subMeshCount );

        // One builder is shared across submeshes, so the line logged for submesh i also repeats
        // the indices of submeshes 0 to i-1.
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < actualMesh.subMeshCount; ++i)
        {
            sb.Append("Indices " + i + ": ");
            int[] tris = actualMesh.GetTriangles( i );

            foreach (var index in tris)
            {
                sb.Append( index );
                sb.Append( ' ' );
            }

            Debug.Log(sb.ToString());
        }
    }
}
