/*
 * Serves as a base AOE delegate that does nothing for hits, returns no target list and never
 * reports itself finished. Its only behaviour is StartEffect, which spawns an ActorFX at the AOE's
 * position and direction, sized by the form's distance, when a prefab was given. Subclasses
 * override the parts they need.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AOECastEffect : AOEDelegate
{
    protected GameObject _prefab;
    public AOECastEffect(GameObject prefab)
    {
        _prefab = prefab;
    }

    public virtual void Do(Vector3 position, ActorsResolver resolver, Actor actor)
    {}

    public virtual void Do(Vector3 position, ActorsResolver resolver)
    {}

    /// <summary>
    /// AOE.Do builds a List from this result, and a List built from null throws, so a delegate
    /// whose AOE performs hits overrides this.
    /// </summary>
    public virtual IList<Actor> Targets(ActorsResolver resolver, Team team, ActorTargets targets)
    {
        return null;
    }

    public virtual void Start(AOE parent)
    {}

    public virtual void StartEffect(AOE parent)
    {
        if (null != _prefab)
        {
            ActorFX fx = new ActorFX(_prefab);
            // The effect is started and not kept, so nothing here stops it later.
            fx.Start(parent.position, parent.direction, parent.form.distance);
        }
    }

    public virtual void StopEffect(AOE parent)
    {}

    /// <summary>
    /// Returning false leaves ending the AOE to its duration.
    /// </summary>
    public virtual bool isFinished()
    {
        return false;
    }

    public virtual void UpdateStartParams(ActorsResolver resolver, Team team, ActorTargets targets, ref Vector3 position, ref Vector2 direction)
    {}

    public virtual void UpdateDirection(ActorsResolver resolver, Team team, ActorTargets targets, Vector3 position, ref Vector2 direction)
    {}
}
