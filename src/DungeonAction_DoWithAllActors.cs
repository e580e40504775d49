/*
 * Instant action that runs a delegate once on every actor whose originTeam equals the given team,
 * then finishes inside Start.
 */
using System;
using System.Collections.Generic;

public class DungeonAction_DoWithAllActors : GameAction
{
	private DungeonContext _ctx;
	private Team _team;
	private Action<Actor> _doDelegate;

	public DungeonAction_DoWithAllActors(DungeonContext ctx, Team team, Action<Actor> doDelegate)
	{
		_ctx = ctx;
		_team = team;
		_doDelegate = doDelegate;
	}

	public override void Start()
	{
		base.Start();
		ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();
		// The loop runs over a copy, so changes the delegate makes to allActors do not affect this
		// pass.
		List<Actor> actors = new List<Actor>(actorsResolver.allActors);

		foreach (Actor actor in actors)
		{
			if (actor.GetState().originTeam == _team)
			{
				LangUtils.InvokeEvent(_doDelegate, actor);
			}
		}

		Finish();
	}
}
