/*
 * Holds duration and rate, and copying takes only the set values. Duration defaults to 1, not NaN,
 * so copying a NaN duration leaves it at 1.
 */
using UnityEngine;

public class ActorTurnToEvilProfile
{
    public float duration = 1f;
    public float rate           = float.NaN;

    public ActorTurnToEvilProfile(ActorTurnToEvilProfile other)
    {
        if (!float.IsNaN(other.duration))
            duration = other.duration;

        if (!float.IsNaN(other.rate))
            rate = other.rate;
    }

    public ActorTurnToEvilProfile()
    {
    }
}
