/*
 * Waits until monsters die. Without a list, it finishes when the actors resolver reports all
 * monsters killed. With a list, it waits only for those listed monsters still alive at start and
 * removes each one as its kill event arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DungeonAction_WaitAllMonstersKilled : GameAction
{
	DungeonContext _ctx;
	List<Actor> _monsters;
	List<Actor> _monstersWait;

	public DungeonAction_WaitAllMonstersKilled(DungeonContext ctx)
	{
		_ctx = ctx;
	}

	public DungeonAction_WaitAllMonstersKilled(DungeonContext ctx, List<Actor> monsters)
	{
		_ctx = ctx;
		_monsters = monsters;
	}

	public override void Start()
	{
		base.Start();

		// With no list, an empty resolver finishes at once, otherwise the kill-all event finishes it
		// later.
		if (_monsters == null)
		{
			var ar = _ctx.processes.Get<ActorsResolver>();
			if (ar.monstersAmount == 0)
			{
				Finish();
				return;
			}
			ar.events.OnAllMonstersKill += Finish;
		}
		else
		{
			var ar = _ctx.processes.Get<ActorsResolver>();
			var monstersAlive = ar.allMonsters;

			_monstersWait = new List<Actor>();
			_monsters.ForEach( m =>
            {
            	// Listed actors that are not in allMonsters are dropped, so they are never waited
            	// on.
            	if (monstersAlive.Contains(m))
				{
					_monstersWait.Add(m);
				}
            });

            if (_monstersWait.Count == 0)
			{
				Finish();
				return;
			}

			_ctx.processes.Get<ActorsResolver>().events.
                OnActorKilled += Handle_ActorKilled;

		}
	}

	protected override void Release()
	{
		// Both handlers are removed whichever mode ran; removing a delegate that was never added
		// leaves the event unchanged.
		_ctx.processes.Get<ActorsResolver>().events.
            OnAllMonstersKill -= Finish;

        _ctx.processes.Get<ActorsResolver>().events.
            OnActorKilled -= Handle_ActorKilled;

		base.Release();
	}
	public void Handle_ActorKilled(Actor actor)
	{
		_monstersWait.Remove(actor);
		if (_monstersWait.Count == 0)
		{
			Finish();
		}
	}

}
