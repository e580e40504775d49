/*
 * Game action that completes when the handler's actor is injured or killed. When checkAbilities is
 * set, an ability injuring it also completes the action. For an actor already dead at Start, it
 * calls base.Start and then Finish without subscribing. Otherwise it listens to the killed and
 * injured events, and to the ability event only if that is enabled.
 */
using UnityEngine;

public class DungeonAction_ActorWaitInjuring : GameAction
{
	private DungeonContext _ctx;
	private Actor _actor;
	private bool _checkAbilities;
	private IActorHandler _actorHandler;

	public DungeonAction_ActorWaitInjuring( DungeonContext ctx, IActorHandler actorHandler, bool checkAbilities)
	{
		_actorHandler = actorHandler;
		_ctx = ctx;
		_checkAbilities = checkAbilities;
	}
	
	/// <summary>
	/// Only the injured actor is matched, so an injury from any source finishes the action.
	/// </summary>
	private void Handle_ActorInjured( Actor target, Actor actor )
	{
		if (target == _actor)
		{
			Finish();
		}
	}
	
	public void Handle_ActorInjuredByAbility(Actor target)
	{
		if (target == _actor)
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
		
		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;

		_ctx.processes.Get<ActorsResolver>().events.OnActorInjured += Handle_ActorInjured;

		if (_checkAbilities)
		{
			_ctx.processes.Get<ActorsResolver>().events.OnActorInjuredByAbility += Handle_ActorInjuredByAbility;
		}

		base.Start();
	}
	
	protected override void Release()
	{
		// Handlers are detached only while the state is Started. The same _checkAbilities flag
		// that chose the ability subscription decides whether it is removed.
		if ( actionState == ActionState.Started )
		{
			_ctx.processes.Get<ActorsResolver>().events.OnActorInjured -= Handle_ActorInjured;

			_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;

			if (_checkAbilities)
			{
				_ctx.processes.Get<ActorsResolver>().events.OnActorInjuredByAbility -= Handle_ActorInjuredByAbility;
			}
		}

		base.Release();
	}
}
