using UnityEngine;

/// <summary>
/// Base of behaviours whose objects are reused from the object cache: OnActivate runs each time
/// the object becomes active, when first made and when taken from the cache again, so the
/// behaviour can start over.
/// </summary>
public class CachedMonoBehaviour : MonoBehaviour
{
    protected virtual void OnEnable()
    {
        OnActivate();
    }

    /// <summary>
    /// Puts the behaviour back in its starting state; derived behaviours add their own.
    /// </summary>
    protected virtual void OnActivate()
    {
    }
}
