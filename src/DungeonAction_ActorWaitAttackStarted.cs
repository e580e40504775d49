/*
 * Game action that stays running until one actor begins an attack, or until that actor or its
 * optional target dies. Start gets both actors from their handlers and finishes at once if either
 * is already dead. Otherwise it subscribes to the attack-started and killed events of the
 * dungeon's ActorsResolver, and Release removes those handlers.
 */
using UnityEngine;

public class DungeonAction_ActorWaitAttackStarted : GameAction
{
	private DungeonContext _ctx;
	private Actor _actor;
	private Actor _target;
	private IActorHandler _actorHandler;
	private IActorHandler _targetHandler;

	public DungeonAction_ActorWaitAttackStarted( DungeonContext ctx, IActorHandler actorHandler)
	{
		_actorHandler = actorHandler;
		_ctx = ctx;
	}
	
	public DungeonAction_ActorWaitAttackStarted( DungeonContext ctx, IActorHandler actorHandler, IActorHandler targetHandler )
	{
		_actorHandler = actorHandler;
		_targetHandler = targetHandler;
		_ctx = ctx;
	}
	
	private void Handle_AttackStarted( Actor actor, Actor target )
	{
		if ( actor == _actor )
		{
			// With only one handler given, _target stays null and an attack on any target counts.
			// With a target handler, only an attack on that actor counts.
			if ( _target == null || _target == target )
			{
				Finish();
			}
		}
	}
	
	private void Handle_ActorKilled( Actor target)
	{
		if (target == _actor || (_target != null && target == _target))
		{
			Finish();
		}
	}
	
	public override void Start()
	{
		_actor = _actorHandler.GetActor();
		
		if (_targetHandler != null)
		{
			_target = _targetHandler.GetActor();
		}

		if ( !_actor.isAlive || (_target != null && !_target.isAlive) )
		{
			Finish();
			return;
		}
		
		_ctx.processes.Get<ActorsResolver>().events.OnAttackStarted += Handle_AttackStarted;

		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;

		base.Start();
	}
	
	
	protected override void Release()
	{
		_ctx.processes.Get<ActorsResolver>().events.OnAttackStarted -= Handle_AttackStarted;

		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;

		base.Release();
	}
}
