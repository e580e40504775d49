/*
 * Game action that waits until the actor's partHp, read from its state, drops to a given
 * threshold, or until the actor dies. Each hp change of that actor is compared with the threshold
 * using <=, and Release removes both handlers.
 */
using UnityEngine;

public class DungeonAction_ActorWaitPartHp : GameAction
{
	private DungeonContext _ctx;
	private Actor _actor;
	private IActorHandler _actorHandler;
	private float _partHp;

	public DungeonAction_ActorWaitPartHp( DungeonContext ctx, IActorHandler actorHandler, float partHp)
	{
		_actorHandler = actorHandler;
		_ctx = ctx;
		_partHp = partHp;
	}
	
	private void Handle_ActorChangedHp( Actor target )
	{
		if (target == _actor && _actor.GetState().partHp <= _partHp)
		{
			Finish();
		}
	}
	
	private void Handle_ActorKilled( Actor target)
	{
		if (target == _actor)
		{
			Finish();
		}
	}
	
	public override void Start()
	{
		_actor = _actorHandler.GetActor();
		
		// The start check is a strict <, so an actor whose partHp already equals the threshold
		// (0.5 against 0.5) still subscribes, and it finishes on its next hp change.
		if ( ! _actor.isAlive || _actor.GetState().partHp < _partHp)
		{
			base.Start();
			Finish();
			return;
		}

		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;

		_ctx.processes.Get<ActorsResolver>().events.OnActorChangedHp += Handle_ActorChangedHp;

		base.Start();
	}

	protected override void Release()
	{
		_ctx.processes.Get<ActorsResolver>().events.OnActorChangedHp -= Handle_ActorChangedHp;

		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;

		base.Release();
	}
}
