/*
 * Game action that gives the caller the actor whose reference id equals the given id, and waits
 * for such an actor to start if none exists yet. Start first searches allActors. On a match, it
 * invokes the callback and finishes without subscribing. Otherwise it watches OnActorStarted until
 * a matching actor appears.
 */
using System;
using System.Linq;
using UnityEngine;

public class DungeonAction_WaitActorWithId : GameAction
{
	private string _actorId;
	private DungeonContext _ctx;
	private Action<Actor> _result;

	public DungeonAction_WaitActorWithId( DungeonContext ctx, string actorId, Action<Actor> result)
	{
		_ctx = ctx;
		_actorId = actorId;
		_result = result;
	}
	
	private void Handle_ActorStarted(Actor actor)
	{
		// Each started actor is compared by its reference id, and the callback receives that actor
		// just before Finish.
		if (actor.GetState().reference.id == _actorId)
		{
			LangUtils.InvokeEvent(_result,actor);
			Finish();
		}
	}
	
	public override void Start()
	{
		base.Start();

		ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();
		Actor actor = actorsResolver.allActors.FirstOrDefault((a) => a.GetState().reference.id == _actorId);

		if (actor != null)
		{
			LangUtils.InvokeEvent(_result, actor);
			Finish();
			return;
		}

		actorsResolver.events.OnActorStarted += Handle_ActorStarted;
	}

	protected override void Release()
	{
		_ctx.processes.Get<ActorsResolver>().events.OnActorStarted -= Handle_ActorStarted;

		base.Release();
	}
}
