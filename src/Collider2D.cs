using UnityEngine;

/// <summary>
/// A round static obstacle of a dungeon scene on the ground plane: the path search walls off the
/// circle of radius (scaled by the object's scale) around the object's x and z.
/// </summary>
public class Collider2D : MonoBehaviour
{
    public float radius = 0.5f;

    public Vector2 Get2DPosition()
    {
        return new Vector2(transform.position.x, transform.position.z);
    }

    public float GetRadius()
    {
        return radius * transform.lossyScale.x;
    }
}
