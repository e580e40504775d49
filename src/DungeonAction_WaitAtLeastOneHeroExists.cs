/*
 * Finishes at once if any hero exists at start, otherwise on the first OnActorStarted event; the
 * started actor is not checked.
 */
using UnityEngine;

public class DungeonAction_WaitAtLeastOneHeroExists : GameAction
{
	DungeonContext ctx;

	public DungeonAction_WaitAtLeastOneHeroExists(DungeonContext ctx)
	{
		this.ctx = ctx;
	}

	public override void Start()
	{
		base.Start();
		var ar = ctx.processes.Get<ActorsResolver>();
		ar.events.OnActorStarted += Handle_NewHeroStarted;
		if (ar.allHeroes.Count > 0)
		{
			Finish();
		}
	}

	void Handle_NewHeroStarted(Actor actor)
	{
		Finish();
	}

	protected override void Release()
	{
		// The handler is removed only while actionState is Started.
		if (this.actionState == ActionState.Started)
		{
			ctx.processes.Get<ActorsResolver>().events.OnActorStarted -= Handle_NewHeroStarted;
		}
			
		base.Release();
	}
}
