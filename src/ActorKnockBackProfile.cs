/*
 * Holds knock-back settings in which a NaN float or a -1 int means unset. The copy constructor
 * carries over only the set values of another profile, and every other field keeps its unset
 * marker.
 */
using UnityEngine;

public class ActorKnockBackProfile
{
    public float distance = float.NaN;
	public float speed 	 = float.NaN;
	public int ignoreImmune = -1;
    public float rate = float.NaN;
    public float acceleration = float.NaN;
    public float duration = float.NaN;
    public int canMove = -1;


    /// <summary>
    /// Each unset field of other is skipped. A new instance already holds the same markers, so the
    /// result matches other field for field; for example, if other.distance is NaN, distance stays
    /// NaN.
    /// </summary>
    public ActorKnockBackProfile(ActorKnockBackProfile other)
    {
        if (!float.IsNaN(other.distance))
            distance = other.distance;

        if (!float.IsNaN(other.speed))
            speed = other.speed;

        if (!float.IsNaN(other.rate))
            rate = other.rate;

        if (!float.IsNaN(other.duration))
            duration = other.duration;

        if (!float.IsNaN(other.acceleration))
            acceleration = other.acceleration;

        if (other.ignoreImmune != -1)
            ignoreImmune = other.ignoreImmune;

        if (other.canMove != -1)
            canMove = other.canMove;
    }

    public ActorKnockBackProfile()
    {
    }
}
