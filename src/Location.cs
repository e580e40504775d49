using System;
using UnityEngine;

/// <summary>
/// Where an entity stands in the scene, as the editors export it: position, the turn about the
/// vertical axis in degrees and a uniform scale (for spawns and areas, the radius).
/// </summary>
[Serializable]
public class Location
{
    public Vector3 position;
    public float rotation;
    public float scale = 1;

    public Location()
    {
    }

    public Location(Transform transform)
    {
        position = transform.position;
        rotation = transform.eulerAngles.y;
        scale = transform.localScale.x;
    }

    public Location(Location other)
    {
        position = other.position;
        rotation = other.rotation;
        scale = other.scale;
    }
}
