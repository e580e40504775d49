/*
 * Serves as a periodic delegate that fires a shared AOE centered on its actor's view position and
 * facing its forward direction on every tick. The actor must be set before Do runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PermanentAOESatelite : PermanentActionDelegate, IInfluence, IInfluenceSatelite
{
    public AOE _aoe;
    public PermanentAOESatelite(AOE aoe)
    {
        _aoe = aoe;
    }

    public Actor actor { get; set; }

    public void Do(ActorsResolver resolver)
    {
        _aoe.Do(actor.GetView().position, actor.GetView().forward2D);
    }

    public virtual bool IsStackable
    {
        get
        {
            return false;
        }
    }

    public virtual void Stack()
    {}

    public virtual bool IsTheSame(IInfluence influence)
    {
        PermanentAOESatelite affect = influence as PermanentAOESatelite;
        if (affect != null)
        {
            return _aoe == affect._aoe;
        }
        return false;
    }

    public virtual IInfluence MakeTheSame()
    {
        // The copy shares the AOE but not the actor.
        return new PermanentAOESatelite(_aoe);
    }
}
