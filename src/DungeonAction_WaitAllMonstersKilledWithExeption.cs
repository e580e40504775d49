/*
 * Waits until every living monster except a set of exceptions has died, or until the resolver
 * reports all monsters killed. The exceptions are the given list, or the single actor from the
 * handler, cut down to those still alive at start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonAction_WaitAllMonstersKilledWithExeption : GameAction
{
	DungeonContext _ctx;
	List<Actor> _monsters;
	List<Actor> _monstersExeptions;
	IActorHandler _monsterHandler;
	
	public DungeonAction_WaitAllMonstersKilledWithExeption(DungeonContext ctx, IActorHandler monsterHandler)
	{
		_ctx = ctx;
		_monsterHandler = monsterHandler;
	}

	public DungeonAction_WaitAllMonstersKilledWithExeption(DungeonContext ctx, List<Actor> monsters)
	{
		_ctx = ctx;
		_monsters = monsters;
	}

	public override void Start()
	{
		base.Start();
		if (_monsters == null)
		{
			_monsters = new List<Actor>();
			_monsters.Add(_monsterHandler.GetActor());
		}

		var ar = _ctx.processes.Get<ActorsResolver>();
		// Handlers are attached before the checks below, which may finish the action inside Start.
		// Release removes them only while actionState is Started.
		ar.events.OnAllMonstersKill += Finish;
		ar.events.OnActorKilled += Handle_ActorKilled;

		var monstersAlive = ar.allMonsters;
		if (monstersAlive.Count == 0)
		{
			Finish();
		}
		else
		{
			// Exceptions keep only monsters alive at start; if every living monster is an exception
			// there is nothing to wait for, so it finishes.
			_monstersExeptions = new List<Actor>();
			_monsters.ForEach( m =>
			{
				if (monstersAlive.Contains(m))
				{
					_monstersExeptions.Add(m);
				}
			});

			if (monstersAlive.All(m => _monstersExeptions.Contains(m)))
				Finish();
		}
	}

	protected override void Release()
	{
		if (this.actionState == ActionState.Started)
		{
			_ctx.processes.Get<ActorsResolver>().events.OnAllMonstersKill -= Finish;
           	_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;
		}

		base.Release();
	}
	public void Handle_ActorKilled(Actor actor)
	{
		// Living monsters are counted from allMonsters as it stands when the event fires, skipping
		// exceptions. A count of zero finishes the action, and the killed actor is then removed
		// from the exception list.
		var monstersAlive = _ctx.processes.Get<ActorsResolver>().allMonsters;
		var monstersAliveCount = 0;

		foreach (var m in monstersAlive)
		{
			if (_monstersExeptions.Contains(m))
			{
				continue;
			}

			monstersAliveCount++;
		}

		if (monstersAliveCount == 0)
		{
			Finish();
		}

		_monstersExeptions.Remove(actor);
	}

}
