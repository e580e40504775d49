/*
 * Keeps a feared actor in a loop, holding one child action at a time in _childAction. A wait group
 * pairs a random 1–2 s delay with a flee move. If the group finishes, a new group starts. If it
 * terminates, a short turn-around runs, and when that finishes a new group starts again.
 * Termination of the turn-around ends the fear. Start applies a speed modification and the stun
 * effect; Release stops the child, removes the modification and ends the effect.
 */
using System;
using UnityEngine;

public class ActorActionStunFear: ActorAction
{
    private ActorStunProfile _profile;
    private Actor _actor;
    private ActorFX _actorfx;
    private GameAction _childAction;
    private ActorModification _speedModification;


    public ActorActionStunFear(ActorsResolver resolver, ActorStunProfile profile, Actor actor) : base(resolver)
	{
        _profile = profile;
        _actor = actor;
	}
    
    private void UnSubscribeMove(GameAction action)
    {
        if (action != null)
        {
            action.OnFinish -= Handle_MoveFinished;
            action.OnTerminate -= Handle_MoveTerminated;
        }
    }
    private void UnSubscribeIdle(GameAction action)
    {
        if (action != null)
        {
            action.OnFinish -= Handle_IdleFinished;
            action.OnTerminate -= Handle_IdleTerminated;
        }
    }
    private void SubscribeMove(GameAction action)
    {
        if (action != null)
        {
            action.OnFinish += Handle_MoveFinished;
            action.OnTerminate += Handle_MoveTerminated;
        }
    }
    private void SubscribeIdle(GameAction action)
    {
        if (action != null)
        {
            action.OnFinish += Handle_IdleFinished;
            action.OnTerminate += Handle_IdleTerminated;
        }
    }

    /// <summary>
    /// A terminated wait group is followed by 0.1–0.5 s of turning on the spot before fleeing
    /// again.
    /// </summary>
    private void Handle_MoveTerminated(GameAction action)
    {
        UnSubscribeMove(action);
        ActorActionTurnAroundUnderFear turnAroundRoar = new ActorActionTurnAroundUnderFear(_resolver, _actor, UnityEngine.Random.Range(0.1f, 0.5f));
        SubscribeIdle(turnAroundRoar);

        _childAction = turnAroundRoar;

        _childAction.Start();
    }

    void Handle_MoveFinished(GameAction action)
    {        
        UnSubscribeMove(action);
        // Null is passed because the finished group is already unsubscribed; UnSubscribeIdle
        // ignores null.
        Handle_IdleFinished(null);
    }

    void Handle_IdleTerminated(GameAction action)
    {
        UnSubscribeIdle(action);
        Terminate();
    }

    void Handle_IdleFinished(GameAction action)
    {
        UnSubscribeIdle(action);
        ActorActionWaitFirst waitForFirstAction = new ActorActionWaitFirst(_resolver);
        waitForFirstAction.Add(new ActorActionDelay(_resolver, UnityEngine.Random.Range(1f, 2f)));
        waitForFirstAction.Add(new ActorActionMoveUnderFear(_resolver, _actor));

        SubscribeMove(waitForFirstAction);

        _childAction = waitForFirstAction;

        _childAction.Start();
    }
    
    public override void Start()
    {
        base.Start();
        
        if (_actor.isAlive)
        {
            // The fear speed percentage from combat config is applied for the whole fear and
            // removed in Release while the actor is alive.
            _speedModification = new ActorModification(ActorProperty.SPEED, ActorOperator.PERCENT, _resolver.ctx.app.conf.combat.fearSpeedModification);
            _actor.GetState().confMgr.AddModification(_speedModification);
            _actorfx = _resolver.abilityResolver.StartStunEffect(_actor, _profile);            
            Handle_IdleFinished(null);
        }
        else {
            Terminate();
        }
    }

    protected override void Release()
    {
        // Handlers are removed before terminating the child, so that termination cannot trigger a
        // handler that starts a new child.
        UnSubscribeMove(_childAction);
        UnSubscribeIdle(_childAction);

        if (_childAction != null)
        {
            _childAction.Terminate();
        }

        if (_actor.isAlive)
        {
            _actor.GetState().confMgr.RemoveModification(_speedModification);
        }

        if (_actorfx != null)
        {
            _actorfx.Terminate();
            _actorfx = null;
        }
        
        base.Release();
    }    
}
