/*
 * Game action that waits until an actor may cast an ability, as reported by its autopilot's
 * canCastAbility flag. It finishes on the first of these: the flag seen true on an OnUpdate tick,
 * an OnTimeToCast event for the actor, or the actor's death. The actor is given directly rather
 * than through a handler.
 */
using UnityEngine;

public class DungeonAction_ActorWaitTimeForCast : GameAction
{
	private DungeonContext _ctx;
	private Actor _actor;

	public DungeonAction_ActorWaitTimeForCast( DungeonContext ctx, Actor actor)
	{
		_actor = actor;
		_ctx = ctx;
	}
	
	private void Handle_Update()
	{
		// Update ticks are acted on only while the action is Started.
		if ( actionState == ActionState.Started && _actor.GetAutopilot().canCastAbility )
		{
			Finish();
		}
	}
	
	private void Handle_ActorKilled(Actor actor)
	{
		if (actor == _actor)
		{
			Finish();
		}
	}
	
	private void Handle_TimeToCast(Actor actor)
	{
		if (actor == _actor)
		{
			Finish();
		}
	}
	
	public override void Start()
	{
		if ( ! _actor.isAlive)
		{
			base.Start();
			Finish();
			return;
		}
		
		// If casting is already allowed, the action ends at once without subscribing, just as it
		// does for a dead actor. Both of these paths call base.Start before Finish.
		if (_actor.GetAutopilot().canCastAbility)
		{
			base.Start();
			Finish();
			return;
		}

		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;

		_ctx.processes.Get<ActorsResolver>().events.OnUpdate += Handle_Update;

		_ctx.processes.Get<ActorsResolver>().events.OnTimeToCast += Handle_TimeToCast;

		base.Start();
	}

	protected override void Release()
	{
		if ( actionState == ActionState.Started )
		{
			_ctx.processes.Get<ActorsResolver>().events.OnTimeToCast -= Handle_TimeToCast;

			_ctx.processes.Get<ActorsResolver>().events.OnUpdate -= Handle_Update;

			_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;
		}

		base.Release();
	}
}
