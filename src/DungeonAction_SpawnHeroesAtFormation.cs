/*
 * Instant action that spawns every party hero through ActorsSpawner at the formation spawn for its
 * slot. Each spawned actor is put under resolver control with immunity to hp changes. A
 * resurrection effect is played only when resurrectionTime is above zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonAction_SpawnHeroesAtFormation : GameAction
{
	private DungeonContext ctx;
	private Spawn[] _formation;
	private float _resurrectionTime;

	public DungeonAction_SpawnHeroesAtFormation(DungeonContext ctx, Spawn[] formation, float resurrectionTime = 0f)
	{
		this.ctx = ctx;
		_formation = formation;
		_resurrectionTime = resurrectionTime;
	}

	public override void Start()
	{
		base.Start();
		ActorsSpawner actorsSpawner = ctx.processes.Get<ActorsSpawner>();
		var sortedFormation = new List<Spawn> ();
		sortedFormation.Add (_formation.FirstOrDefault (i => i.tags.Contains ("Hero1")));
		sortedFormation.Add (_formation.FirstOrDefault (i => i.tags.Contains ("Hero2")));
		sortedFormation.Add (_formation.FirstOrDefault (i => i.tags.Contains ("Hero3")));
		sortedFormation.Add (_formation.FirstOrDefault (i => i.tags.Contains ("Hero4")));
		var heroes = new List<Hero>(ctx.app.coreCtx.heroesInParty.Get());
		// Works on a copy of the party list, which is passed to TryAddPreviewHero before any hero
		// is spawned.
		actorsSpawner.TryAddPreviewHero(heroes);
		for (int i = 0; i < heroes.Count; i++)
		{
			Hero hero = heroes[i];
			// Hero slots here are negative: slot -1 gives index 0 (Hero1) and slot -4 gives index
			// 3 (Hero4).
			int positionSlot = -hero.slot - 1;
			Actor actor = actorsSpawner.AddHero(hero, sortedFormation[positionSlot]);
			actor.GetState().underResolverControl = true;
			actor.GetState().immunity.forChangeHp = true;
			if(0 < _resurrectionTime)
			{
				actor.GetView().Resurrect(_resurrectionTime);
			}
		}
		Finish();
	}
}
