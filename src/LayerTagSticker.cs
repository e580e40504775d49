using UnityEngine;

/// <summary>
/// Puts this object and everything under it on one layer; LayerTag's value is taken as the layer
/// number.
/// </summary>
public class LayerTagSticker : MonoBehaviour
{
    public LayerMask LayerTag;

    public void UpdateHierarchy()
    {
        foreach (Transform t in GetComponentsInChildren<Transform>(true))
            t.gameObject.layer = LayerTag.value;
    }
}
