/*
 * Each frame, draws the attached LineRenderer through the positions of pointsList in list order.
 * In the editor it also draws a red sphere at each point.
 */
using System.Collections.Generic;
using UnityEngine;

public class line_test : MonoBehaviour
{
    LineRenderer _lr;
    public List<Transform> pointsList = new List<Transform>();

    void Awake()
    {
        _lr = GetComponent<LineRenderer>();
    }

    void Update()
    {
        // The vertex count is set to the list length first, so every index used below exists.
        _lr.SetVertexCount( pointsList.Count );

        for (int i = 0; i < pointsList.Count; ++i)
        {
            _lr.SetPosition( i, pointsList[i].position );
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        for (int i = 0; i < pointsList.Count; ++i)
        {
            Gizmos.DrawSphere( pointsList[i].position, 0.5f );
        }
    }
}
