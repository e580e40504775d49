/*
 * Game action that completes when the actor from its handler dies, listening to ActorsResolver's
 * killed event between Start and Release. An actor already dead at Start ends the action
 * immediately, without subscribing.
 */
using UnityEngine;

public class DungeonAction_ActorWaitDeath : GameAction
{
	private DungeonContext _ctx;
	private Actor _actor;
	private IActorHandler _actorHandler;

	public DungeonAction_ActorWaitDeath( DungeonContext ctx, IActorHandler actorHandler)
	{
		_actorHandler = actorHandler;
		_ctx = ctx;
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

		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;

		base.Start();
	}
	
	
	protected override void Release()
	{
		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;

		base.Release();
	}
}
