/*
 * Pushes an actor away, or pulls it when the profile speed is negative, along a two-point path. At
 * Start it freezes the actor's own speed unless canMove is 1. It then finds the nearest free point
 * toward the push target on a pathfinding field with dynamic obstacles. Each update moves the
 * actor toward that point with a decaying speed until it arrives, slows below a threshold, gets
 * stuck or dies. The time limit comes from ActorActionDelay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActorSateliteKnockBack : ActorActionDelay, IInfluence, IInfluenceSatelite
{
    // IInfluenceSatelite
    public ActorAbilityProfile parent { get; set; }

    public Actor actor { get{ return _actor; } set {            
        // The actor cannot be changed once the action is released.
        if (actionState >= ActionState.Released)
        {
            return;
        }
        _actor = value;} }

	private ActorModification _speedModification;

    private Vector2 _originDirection;
    private Vector2 _direction;

    private Vector2 _finish;

    private float _speed;

    private float _delta;

    private bool _isMagnet;

    private DungeonPathfindingResolver _pfResolver;

    private ActorKnockBackProfile _profile;

    private Actor _attacker;

    private Actor _actor;

    private LinkedList<Vertex.Vector> _path = new LinkedList<Vertex.Vector>();

    /// <summary>
    /// The base delay starts at 1000000 and is replaced by the profile duration whenever that is
    /// finite.
    /// </summary>
    public ActorSateliteKnockBack(Actor attacker, Vector2 direction, ActorKnockBackProfile profile): base(null, 1000000)
    {
        _profile = profile;
        _attacker = attacker;
        _originDirection = direction;
        // The displacement carries the sign of the speed. Example: speed -4, distance 3 and
        // direction (2,0) give (-3,0), _speed 4 and magnet mode.
        _direction = Mathf.Sign(_profile.speed) * _profile.distance * direction.normalized;
        _speed = Mathf.Abs(_profile.speed);
        _isMagnet = _profile.speed < 0;
        if (!float.IsPositiveInfinity(_profile.duration))
        {
            time = _profile.duration;
        }
	}

    List<ObstaclePS> GetDynamicObstaclesForMoving()
    {
        List<ObstaclePS> ret = _resolver.GetDynamicObstaclesForMoving(_actor);
        if (_attacker.isAlive && _isMagnet)
        {
            // When pulling toward a living attacker, the attacker's circle, widened by 10%, is
            // added as an obstacle so the pulled actor stops short of it.
            ret.Add(new ObstaclePS(_attacker.GetState().obstacle.position, _attacker.GetState().obstacle.radius * 1.1f));
        }
        return ret;
    }

    public override void Start()
    {
        base.Start();

        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }

        Actor.State st = _actor.GetState();

        // Subscribed before the checks below, so a Terminate there still finds it in Release.
        _resolver.events.OnUpdate += Handle_Update;

        if (_profile.canMove != 1)
		{
			// Assigning speed 0 stops the actor's own movement; Release removes this modification.
			_speedModification = new ActorModification(ActorProperty.SPEED, ActorOperator.ASSIGN, 0);
			st.confMgr.AddModification (_speedModification);
		}

        _pfResolver = _resolver.ctx.processes.Get<DungeonPathfindingResolver>();

        PSField f = _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, false);
        List<ObstaclePS> dynObstacles = GetDynamicObstaclesForMoving();
        // Dynamic obstacles are added only to find the end point, and are cleared from the field
        // afterwards.
        PSContext.AddDynamic(f, dynObstacles, st.obstacle.radius);

        // If no free point can be found, the knock-back ends without moving.
        if (!PSContext.TryGetFreeNearest(f, st.obstacle.position, st.obstacle.position + _direction, out _finish))
        {
            Terminate();
            return;
        }

        // The path holds the end point first, then the current position.
        _path.AddLast(f.VertexByPosition(_finish));
        _path.AddLast(f.VertexByPosition(st.obstacle.position));

        f.dynamicField = null;
    }

    protected override void Handle_Update()
    {
        
        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }

        // Once the speed decays below 0.2 the push simply ends.
        if (_speed < 0.2f)
        {
            Finish();
            return;
        }
        
        List<ObstaclePS> dynObstacles = GetDynamicObstaclesForMoving();

        PSField f = _pfResolver.GetSmallFieldByRadius(_actor.GetState().obstacle.radius, false);

        int state;
        Vector2 newPosition = PSContext.NextPosWithCorrection(Time.deltaTime, _path, _actor.GetState().obstacle.position, _finish, _speed, out state, f, _actor.GetState().obstacle.radius, dynObstacles);

        // State -1 ends the push; state 0 finishes it, but this frame's move is still applied.
        if (state == -1)
        {
            Terminate();
            return;
        }
        if (state == 0)
        {
            Finish();
        }

        _actor.GetView().MoveTo(newPosition, false);

        // With no acceleration set, speed loses 1/300 of itself every frame, so the slowdown
        // depends on frame rate. Example: 6 becomes 5.98. Otherwise it falls by acceleration per
        // second.
        if (float.IsNaN(_profile.acceleration))
        {
            _speed -= _speed / 300;
        }
        else
        {
            _speed -= _profile.acceleration * Time.deltaTime;
        }

		base.Handle_Update();
    }

    protected override void Release()
    {
        if (actionState == ActionState.Started)
        {
            // The speed modification exists only when canMove is not 1, and it is removed only
            // from a living actor.
            if (_actor.isAlive && _profile.canMove != 1)
                _actor.GetState().confMgr.RemoveModification(_speedModification);

            _resolver.events.OnUpdate -= Handle_Update;
        }
        base.Release();
    }

    public void Stack()
    {}

    public virtual IInfluence MakeTheSame()
    {
        return new ActorSateliteKnockBack(_attacker, _originDirection, _profile);
    }

    public virtual bool IsTheSame(IInfluence affect)
    {
        // Two knock-backs count as the same when they share a parent; direction and profile are
        // not compared.
        ActorSateliteKnockBack knockBack = affect as ActorSateliteKnockBack;
        if (knockBack != null)
        {
            return parent == knockBack.parent;
        }
        return false;
    }

    public bool IsStackable
    {
        get
        {
            return false;
        }
    }
}
