/*
 * Holds a sound id and a duration, infinite by default.
 */
using UnityEngine;

public class ActorTimeSFX
{
	public string soundId = string.Empty;
	public float duration = float.PositiveInfinity;
}
