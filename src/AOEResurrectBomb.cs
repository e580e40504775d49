/*
 * Serves as an AOE delegate that applies the resurrect-bomb hit to each resolver-selected target
 * inside the form, with only the base class's visual effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AOEResurrectBomb : AOECastEffect
{
    public AOEResurrectBomb(GameObject prefab): base(prefab)        
    {
    }

    public override void Do(Vector3 position, ActorsResolver resolver, Actor actor)
    {
        resolver.HitByResurrectBomb(actor);
    }

    public override IList<Actor> Targets(ActorsResolver resolver, Team team, ActorTargets targets)
    {
        return resolver.Targets(team, targets);
    }
}
