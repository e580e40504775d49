using UnityEngine;

/// <summary>
/// Game action that stays running until the handler's actor comes out of a stun or is killed. Only
/// the actor is compared, and the stun profile sent with the event is ignored. An actor already
/// dead at Start finishes the action without subscribing, and Release detaches both ActorsResolver
/// handlers.
/// </summary>
public class DungeonAction_ActorWaitFinishStun : GameAction
{
	private DungeonContext _ctx;
	private Actor _actor;
	private IActorHandler _actorHandler;

	public DungeonAction_ActorWaitFinishStun( DungeonContext ctx, IActorHandler actorHandler)
	{
		_actorHandler = actorHandler;
		_ctx = ctx;
	}
	
	private void Handle_StunFinished( Actor actor, ActorStunProfile profile )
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
			Finish();
			return;
		}

		_ctx.processes.Get<ActorsResolver>().events.OnStunFinished += Handle_StunFinished;

		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;

		base.Start();
	}
	
	protected override void Release()
	{
		_ctx.processes.Get<ActorsResolver>().events.OnStunFinished -= Handle_StunFinished;

		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;

		base.Release();
	}
}
