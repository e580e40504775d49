/*
 * Describes a projectile and its effect prefabs, with null, NaN and -1 marking unset values. The
 * two-argument constructor lays an override over a base: each field takes the override's value
 * when it is set and the base's value otherwise.
 */
using UnityEngine;

public class ActorProjectileProfile
{
    public GameObject prefab;
    public GameObject effectPrefab;
    public GameObject effectStartPrefab;
    public GameObject effectFinishPrefab;
	public float velocity = float.NaN;
	public int selfGuided = -1;
    public float delay = float.NaN;

    public ActorProjectileProfile(ActorProjectileProfile origin, ActorProjectileProfile other)
    {
        // An override with nothing set gives an all-unset profile, not a copy of origin.
        if (other.isEmpty && other.isEffectEmpty && other.selfGuided == -1 && float.IsNaN(other.delay) && float.IsNaN(other.velocity))
        {
            Clear();
            return;
        }

		// When origin is null, each field comes from other even if it is unset. For example,
		// other.velocity NaN with origin.velocity 5 gives 5, while the same override with no
		// origin gives NaN.
		velocity		= !float.IsNaN(other.velocity) || origin == null ? other.velocity : origin.velocity;
        prefab          = null != other.prefab || origin == null ? other.prefab : origin.prefab;
        selfGuided 		= other.selfGuided != -1 || origin == null ? other.selfGuided : origin.selfGuided;
        delay = !float.IsNaN(other.delay) || origin == null ? other.delay : origin.delay;
        effectPrefab = null != other.effectPrefab || origin == null ? other.effectPrefab : origin.effectPrefab;
        effectStartPrefab = null != other.effectStartPrefab || origin == null ? other.effectStartPrefab : origin.effectStartPrefab;
        effectFinishPrefab = null != other.effectFinishPrefab || origin == null ? other.effectFinishPrefab : origin.effectFinishPrefab;
    }

    public ActorProjectileProfile()
	{
	}

    private void Clear()
    {
        velocity    = float.NaN;
        prefab      = null;
        selfGuided  = -1;
        delay = float.NaN;
        effectPrefab = null;
        effectStartPrefab = null;
        effectFinishPrefab = null;
    }

    /// <summary>
    /// Only prefab is checked here, because the three effect prefabs are covered by isEffectEmpty.
    /// </summary>
    public bool isEmpty
	{
		get { return null == prefab; }
	}

    public bool isEffectEmpty
    {
        get { return null == effectPrefab && null == effectStartPrefab && null == effectFinishPrefab; }
    }
}
