/*
 * Builds a jump toward a 2D point as a sequence. It faces the point and plays the start animation.
 * Then it runs the up, optional apex and fall animations, grouped with ActorActionJumpMoving. It
 * ends with an optional idle animation. The apex hold is sized so the animations last about as
 * long as the flight at the actor's current speed.
 */
using static Vertex;
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

public class ActorActionJump : ActorActionSequence
{

    private Actor _actor;
    private Vector2 _position;

    string[] _jumpAnimations;

    float _speed = 0;
    float _trajectoryHeight = 0;


    public ActorActionJump(ActorsResolver resolver, Actor actor,   string[] jumpAnimations,  Vector2 position) : base(resolver)
    {
        _jumpAnimations = jumpAnimations;
        _position = position;

        _actor = actor;
    }

    override public void Start()
    {
        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }

        _speed = _actor.GetState().conf.speed;

        _trajectoryHeight = 0.2f;

        // Look At
        cmds.Add(new ActorActionLookAtTarget(_resolver, _actor, _position));

        // add first
        cmds.Add(new ActorActionPlayAnimationEntirely(_resolver, _actor, _jumpAnimations[0]));

        // 0 - "jump_start",   1 - "jump_up",     2 - "jump_apex",     3 - "jump_fall",     4 - "idle"

        ActorActionAccord moveAccrord = new ActorActionAccord(_resolver);

        // ANIMATIONS
        ActorActionSequence jumpAnimationSequence = new ActorActionSequence(_resolver);
        // The 2D target stores depth in y, so it is compared with the view's z.
        float flightDistance = (new Vector2(_position.x - _actor.GetView().position.x, _position.y - _actor.GetView().position.z)).magnitude;
        float upLenghtTime =    _actor.GetView().GetAnimationTime(_jumpAnimations[1]);
        float fallLenghtTime =  _actor.GetView().GetAnimationTime(_jumpAnimations[3]);

        // Example: 6 units at speed 3 take 2 s; with 0.5 s up and 0.6 s fall the apex plays for
        // 0.9 s. A zero or negative result drops the apex step.
        float apexTime = (flightDistance / _speed) - upLenghtTime - fallLenghtTime;

        jumpAnimationSequence.Add(new ActorActionPlayAnimationEntirely(_resolver, _actor, _jumpAnimations[1]));

        if (0 < apexTime)
        {
            jumpAnimationSequence.Add(new ActorActionPlayAnimation(_resolver, _actor, _jumpAnimations[2], apexTime));
        }
        jumpAnimationSequence.Add(new ActorActionPlayAnimationEntirely(_resolver, _actor, _jumpAnimations[3]));

        moveAccrord.Add(jumpAnimationSequence);

        // MOVING
        moveAccrord.Add(new ActorActionJumpMoving(_resolver, _actor, _position, _speed, _trajectoryHeight));

        // add the second
        cmds.Add(moveAccrord);

        // The fifth name is optional; four names give a jump without the closing idle.
        if (4 < _jumpAnimations.Length)
        {
            cmds.Add(new ActorActionPlayAnimationEntirely(_resolver, _actor, _jumpAnimations[4]));
        }
        base.Start();

    }

    override protected void Release()
    {
        base.Release();
    }
}
