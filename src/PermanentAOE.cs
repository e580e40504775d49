/*
 * Serves as a periodic delegate that fires a shared AOE at a fixed position on each tick. Two
 * instances count as the same when they hold the same AOE object, and copies share it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PermanentAOE : PermanentActionDelegate, IInfluence
{
    public AOE _aoe;
    Vector3 _position;
    public PermanentAOE(Vector3 position, AOE aoe)
    {
        _aoe = aoe;
        _position = position;
    }

    public void Do(ActorsResolver resolver)
    {
        // Vector2.one is used as the direction for the form test, not normalized.
        _aoe.Do(_position, Vector2.one);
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
        PermanentAOE affect = influence as PermanentAOE;
        if (affect != null)
        {
            return _aoe == affect._aoe;
        }
        return false;
    }

    public virtual IInfluence MakeTheSame()
    {
        return new PermanentAOE(_position, _aoe);
    }
}
