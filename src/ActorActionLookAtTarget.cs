/*
 * Turns an actor toward another actor's obstacle position or a fixed 2D point and finishes within
 * Start; a dead actor, or a lost target actor, terminates it instead.
 */
using static Vertex;
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

public class ActorActionLookAtTarget : ActorAction
{
    Actor _actor;

    Actor _target;

    Vector2 _targetPosition;

    public ActorActionLookAtTarget(ActorsResolver resolver, Actor actor, Actor target) : base(resolver)
    {
        _actor = actor;
        _target = target;
    }

    public ActorActionLookAtTarget(ActorsResolver resolver, Actor actor, Vector2 targetPosition) : base(resolver)
    {
        _actor = actor;
        _targetPosition = targetPosition;
    }

    override public void Start()
    {
        base.Start();

        if (!_actor.isAlive || (_target != null && _actor.GetState().IsTargetLost(_target)))
        {
            Terminate();
            return;
        }

        // A null _target means the point constructor was used.
        _actor.GetView().LookAt2DPosition((_target != null) ? _target.GetState().obstacle.position : _targetPosition);

        Finish();
    }
}
