/*
 * Serves as an AOE delegate that knocks back every resolver-selected target lying inside the AOE
 * form, using a fixed ActorKnockBackProfile. It does nothing extra once per hit, and its visual
 * effect comes from the base class.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AOEKnockBack : AOECastEffect
{
    protected ActorKnockBackProfile _knockBackProfile;
    public AOEKnockBack(ActorKnockBackProfile knockBackProfile, GameObject prefab): base(prefab)
    {
        _knockBackProfile = knockBackProfile;
    }

    public override void Do(Vector3 position, ActorsResolver resolver, Actor actor)
    {
        // The push is computed from the AOE center, taken as a 2D point from x and z.
        resolver.abilityResolver.KnockBack(new Vector2(position.x, position.z), null, actor, _knockBackProfile);
    }

    public override IList<Actor> Targets(ActorsResolver resolver, Team team, ActorTargets targets)
    {
        return resolver.Targets(team, targets);
    }
}
