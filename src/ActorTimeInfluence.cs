/*
 * Wraps an optional inner action for a limited time through ActorActionDelay. Start starts the
 * inner action, then the countdown; Release terminates the inner action. Stacking refreshes the
 * remaining time and passes the stack on to the inner action if it stacks. Copies and equality go
 * through the inner action's IInfluence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActorTimeInfluence : ActorActionDelay, IInfluence
{
    // IInfluenceSatelite
    public object parent { get; set; }

    // Satelite cmd

    protected ActorAction _cmd;
    public ActorAction cmd
    {
        get { return _cmd; }
    }

    /// <summary>
    /// The resolver is passed on to the inner action; it is ignored once released.
    /// </summary>
    public override ActorsResolver resolver
    {
        set
        {
            if (actionState >= ActionState.Released)
            {
                return;
            }
            _resolver = value;
            if (_cmd != null)
            {
                _cmd.resolver = value;
            }
        }
    }

    public ActorTimeInfluence(float duration): base(null, duration)
    {
    }

    public ActorTimeInfluence(ActorAction cmd, float duration): base(null, duration)
    {
        _cmd = cmd;
    }
       
    public override void Start()
    {
        // The inner action starts before the countdown.
        if(_cmd != null) {
            _cmd.Start();
        }
    
        base.Start();
    }
    
    protected override void Release()
    {
        if(_cmd != null) {
            _cmd.Terminate();
        }

        base.Release();
    }

    public void Stack()
    {
        // Stacking resets the countdown to the full time. Example: with duration 5 and 2 s left,
        // it goes back to 5.
        if (actionState <= ActionState.Released)
        {
            timeRest = time;
            IInfluence influence = _cmd as IInfluence;
            if (influence != null && influence.IsStackable)
            {
                influence.Stack();
            }
        }
    }

    protected void CopyTo(ActorTimeInfluence copy)
    {
        // The copy shares the resolver and parent; the inner action is copied only if it is an
        // IInfluence, otherwise the copy has none.
        copy.resolver = _resolver;
        copy.parent = parent;
        IInfluence copyCmd = _cmd as IInfluence;
        if(copyCmd != null) {
            copy._cmd = copyCmd.MakeTheSame() as ActorAction;
        }
    }

    public virtual IInfluence MakeTheSame()
    {
        ActorTimeInfluence copy = new ActorTimeInfluence(time);
        CopyTo(copy);
        return copy;
    }

    public virtual bool IsTheSame(IInfluence influence)
    {
        ActorTimeInfluence other = influence as ActorTimeInfluence;
        if (other != null)
        {
            IInfluence cmdInfluence = _cmd as IInfluence;
            IInfluence otherCmdInfluence = other._cmd as IInfluence;
            // sameCommand is false whenever the other inner action is not an IInfluence, so two
            // wrappers without inner actions never match.
            bool sameCommand = otherCmdInfluence != null && otherCmdInfluence.IsTheSame(cmdInfluence);
            return parent == other.parent && sameCommand;
        }
        return false;
    }

    public bool IsStackable
    {
        get
        {
            return true;
        }
    }
}
