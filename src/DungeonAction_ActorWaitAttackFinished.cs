/*
 * Waits until the actor the handler resolves at start finishes an attack or is killed, reacting
 * only to ActorsResolver events about that actor; an actor already dead finishes it at once
 * without subscribing.
 */
using UnityEngine;

/// <summary>
/// Finishes when the resolved actor finishes an attack, or when it dies, since a dead actor
/// finishes no attack.
/// </summary>
public class DungeonAction_ActorWaitAttackFinished : GameAction
{
	private DungeonContext _ctx;
	private Actor _actor;
	private IActorHandler _actorHandler;

	public DungeonAction_ActorWaitAttackFinished( DungeonContext ctx, IActorHandler actorHandler )
	{
		_actorHandler = actorHandler;
		_ctx = ctx;
	}

	/// <summary>
	/// Events for every actor arrive here; only the awaited actor's finished attack ends the wait.
	/// </summary>
	private void Handle_AttackFinished( Actor actor )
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
		// The actor is taken at start, so both handlers compare against the actor the handler
		// gives at that moment.
		_actor = _actorHandler.GetActor();

		base.Start();

		if ( !_actor.isAlive )
		{
			Finish();
			return;
		}

		_ctx.processes.Get<ActorsResolver>().events.OnAttackFinished += Handle_AttackFinished;
		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;
	}

	protected override void Release()
	{
		_ctx.processes.Get<ActorsResolver>().events.OnAttackFinished -= Handle_AttackFinished;
		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;

		base.Release();
	}
}
