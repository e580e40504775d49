using UnityEngine;

/// <summary>
/// Tells which actor a model in the scene belongs to, for taps and animation events.
/// </summary>
public class ActorIdentifier : MonoBehaviour
{
    public Actor actor;
}
