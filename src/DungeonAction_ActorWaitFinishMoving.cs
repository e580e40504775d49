/*
 * Game action that waits for the handler's actor to finish a move, and also ends if that actor is
 * killed. For an actor already dead at Start, it calls base.Start and then Finish without
 * subscribing. Otherwise it attaches move-finished and killed handlers to ActorsResolver, which
 * Release detaches.
 */
using UnityEngine;

public class DungeonAction_ActorWaitFinishMoving : GameAction
{
	private DungeonContext _ctx;
	private Actor _actor;
	private IActorHandler _actorHandler;
	private float _partHp;

	public DungeonAction_ActorWaitFinishMoving( DungeonContext ctx, IActorHandler actorHandler)
	{
		_actorHandler = actorHandler;
		_ctx = ctx;
	}
	
	private void Handle_MoveFinished( Actor actor )
	{
		if ( actor == _actor )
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
		
		if ( ! _actor.isAlive)
		{
			base.Start();
			Finish();
			return;
		}

		_ctx.processes.Get<ActorsResolver>().events.OnMoveFinished += Handle_MoveFinished;

		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;

		base.Start();
	}

	protected override void Release()
	{
		_ctx.processes.Get<ActorsResolver>().events.OnMoveFinished -= Handle_MoveFinished;

		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;

		base.Release();
	}
}
