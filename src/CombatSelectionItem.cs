using UnityEngine;

/// <summary>
/// Selection ring under the hero chosen in combat, sized to the hero.
/// </summary>
public class CombatSelectionItem : MonoBehaviour
{
    /// <summary>
    /// Scales the ring to the hero's selection size.
    /// </summary>
    public void SetScale(float size)
    {
        transform.localScale = new Vector3(size, size, size);
    }
}
