/*
 * Runs a delegate repeatedly: each update subtracts frame time, and when the period runs out it
 * calls the delegate's Do and restarts the countdown, until terminated. Two actions count as the
 * same when they have an equal period and the same delegate. PermanentActionSatelite also passes
 * its actor on to the delegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PermanentAction: ActorAction, IInfluence
{
    private float periodRest;
    public PermanentActionDelegate doDelegate;

    public PermanentAction() : base(null)
    {}

    public float period { get; set; }

    public override void Start()
    {
        _resolver.events.OnUpdate += OnUpdate;
        // The first Do comes after one full period, not at Start.
        periodRest = period;
        base.Start();
    }

    void OnUpdate()
    {
        periodRest -= Time.deltaTime;
        // At most one Do per frame; a period of 0 or less fires every frame.
        if (periodRest <= 0)
        {
            Do();
        }
    }

    protected override void Release()
    {
        _resolver.events.OnUpdate -= OnUpdate;
        base.Release();
    }

    protected virtual void Do()
	{
        periodRest = period;
        doDelegate.Do(_resolver);
	}

    public virtual bool IsTheSame(IInfluence affect)
    {
        PermanentAction action = affect as PermanentAction;
        if (action != null)
        {
            return period == action.period && doDelegate.IsTheSame(action.doDelegate);
        }
        return false;
    }

    protected void CopyTo(PermanentAction copy)
    {
        // The delegate is copied through its own MakeTheSame; without a delegate the copy has
        // none.
        if(doDelegate != null)
            copy.doDelegate = doDelegate.MakeTheSame() as PermanentActionDelegate;
        copy.period = period;
    }

    public virtual IInfluence MakeTheSame()
    {
        PermanentAction cpy = new PermanentAction();
        CopyTo(cpy);
        return cpy;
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
}

public class PermanentActionSatelite: PermanentAction, IInfluence, IInfluenceSatelite
{
    private Actor _actor;
    public PermanentActionSatelite() : base()
    {}

    public Actor actor
    {
        get
        {
            return _actor;
        }
        set
        {
            // Ignored once released, so a finished action keeps its actor.
            if (actionState >= ActionState.Released)
            {
                return;
            }
            _actor = value;
            if (doDelegate != null)
            {
                IInfluenceSatelite satelite = doDelegate as IInfluenceSatelite;
                if (satelite != null)
                {
                    satelite.actor = value;
                }
            }
        }
    }

    public override IInfluence MakeTheSame()
    {
        PermanentActionSatelite cmd = new PermanentActionSatelite();
        CopyTo(cmd);
        return cmd;
    }
}
