/*
 * Applies one health-bar forcing mode to every actor in the given list and finishes within Start,
 * so it takes no frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DungeonAction_HealthBarController : GameAction {

	//accepted parameters
	private DungeonContext _ctx;

	private HealthBar.ForcingMode _mode;

	private IList<Actor> _actors;

	//initialization

	public DungeonAction_HealthBarController
	(
		DungeonContext ctx,
		IList<Actor> actors,
		HealthBar.ForcingMode mode
	)
	{

		_mode = mode;
		_actors = actors;
	}

	override public void Start()
	{
		base.Start();

		// An empty list finishes with no change.
		foreach (var actor in _actors)
		{
			actor.GetView().ForceHealthBar(_mode);
		}

		Finish();
	}
}
