/*
 * Base for actor-driven game actions that hold an ActorsResolver; the resolver can be swapped only
 * while the action's state is before Started.
 */
using System;
using UnityEngine;

[Serializable]
public class ActorAction : GameAction
{
    protected ActorsResolver _resolver;
    
    public ActorAction(ActorsResolver resolver)
    {
        _resolver = resolver;
    }

    public virtual ActorsResolver resolver
    {
        get { return _resolver; }
        set { if ((int)actionState < (int)ActionState.Started)
                  _resolver = value;
        }
    }

    public virtual bool isUninterrupted
    {
        get { return false; }
    }

    public override void Start()
    {
        base.Start();
    }
}
