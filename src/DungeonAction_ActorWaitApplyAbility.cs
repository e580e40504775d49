/*
 * Waits until the actor the handler resolves at start applies an ability or is killed, listening
 * to the ActorsResolver's events and finishing on the first one about that actor; an actor already
 * dead finishes it at once.
 */
using UnityEngine;

/// <summary>
/// Finishes when the resolved actor applies an ability, or when it dies.
/// </summary>
public class DungeonAction_ActorWaitApplyAbility : GameAction
{
	private DungeonContext _ctx;
	private Actor _actor;
	private IActorHandler _actorHandler;

	public DungeonAction_ActorWaitApplyAbility( DungeonContext ctx, IActorHandler actorHandler )
	{
		_actorHandler = actorHandler;
		_ctx = ctx;
	}

	private void Handle_ApplyAbility( Actor actor, ActorAbilityProfile ability )
	{
		if ( actor == _actor )
		{
			Finish();
		}
	}

	private void Handle_ActorKilled( Actor target )
	{
		if ( target == _actor )
		{
			Finish();
		}
	}

	public override void Start()
	{
		// The actor is taken at start, not when the action is built, and kept so both handlers can
		// compare against it.
		_actor = _actorHandler.GetActor();

		base.Start();

		if ( !_actor.isAlive )
		{
			Finish();
			return;
		}

		_ctx.processes.Get<ActorsResolver>().events.OnApplyAbility += Handle_ApplyAbility;
		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;
	}

	protected override void Release()
	{
		// Removing a handler that was never added is a no-op for C# events.
		_ctx.processes.Get<ActorsResolver>().events.OnApplyAbility -= Handle_ApplyAbility;
		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;

		base.Release();
	}
}
