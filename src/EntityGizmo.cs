using UnityEngine;

/// <summary>
/// The editor gizmo of an entity marker; GizmoScale scales the drawn circle against the object's
/// scale.
/// </summary>
public class EntityGizmo : MonoBehaviour
{
    public float GizmoScale = 1f;
}
