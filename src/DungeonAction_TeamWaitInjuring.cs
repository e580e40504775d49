/*
 * Game action that finishes as soon as any actor whose current team matches is injured or killed.
 * When checkAbilities is set, ability injuries also count. Start looks at allHeroes for
 * Team.HEROES and at allMonsters for any other team. If that list is empty, the action ends at
 * once without subscribing.
 */
using System.Collections.Generic;
using UnityEngine;

public class DungeonAction_TeamWaitInjuring : GameAction
{
	private DungeonContext _ctx;
	private Team _team;
	private bool _checkAbilities;

	public DungeonAction_TeamWaitInjuring( DungeonContext ctx, Team team, bool checkAbilities)
	{
		_team = team;
		_ctx = ctx;
		_checkAbilities = checkAbilities;
	}
	
	private void Handle_ActorInjured( Actor target, Actor actor)
	{
		// The match uses the actor's current team, not the originTeam checked by DoWithAllActors.
		if (target.GetState().team == _team)
		{
			Finish();
		}
	}
	
	public void Handle_ActorInjuredByAbility(Actor target)
	{
		if (target.GetState().team == _team)
		{
			Finish();
		}
	}
	
	private void Handle_ActorKilled( Actor target)
	{
		if (target.GetState().team == _team)
		{
			Finish();
		}
	}
	
	public override void Start()
	{
		IList<Actor> actors =_team == Team.HEROES ? _ctx.processes.Get<ActorsResolver>().allHeroes : _ctx.processes.Get<ActorsResolver>().allMonsters;
		
		if (actors.Count == 0)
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
		// This runs even when Start never subscribed. Removing a handler that was never attached
		// to a C# event does nothing.
		_ctx.processes.Get<ActorsResolver>().events.OnActorInjured -= Handle_ActorInjured;

		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;

		if (_checkAbilities)
		{
			_ctx.processes.Get<ActorsResolver>().events.OnActorInjuredByAbility -= Handle_ActorInjuredByAbility;
		}

		base.Release();
	}
}
