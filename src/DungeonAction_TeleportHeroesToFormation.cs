/*
 * Action sequence that waits a configured delay and then places each hero at the formation spawn
 * for its slot by calling MoveTo on the hero's view, with the Y axis cut away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonAction_TeleportHeroesToFormation : ActionSequence
{
	private DungeonContext ctx;
	private Spawn[] formation;
	
	public DungeonAction_TeleportHeroesToFormation(DungeonContext ctx, Spawn[] formation)
	{
		this.ctx = ctx;
		this.formation = formation;
	}
	
	public override void Start()
	{
		Add(new ActionDelaySec(ctx.app.conf.combat.teleportToFormationDelaySec));
		Add(new ActionCall(()=>{
			// Spawns are looked up when the delayed call runs, not when Start queues it.
			var sortedFormation = new List<Spawn> ();
			sortedFormation.Add (formation.FirstOrDefault (i => i.tags.Contains ("Hero1")));
			sortedFormation.Add (formation.FirstOrDefault (i => i.tags.Contains ("Hero2")));
			sortedFormation.Add (formation.FirstOrDefault (i => i.tags.Contains ("Hero3")));
			sortedFormation.Add (formation.FirstOrDefault (i => i.tags.Contains ("Hero4")));
			IList<Actor> actors = ctx.processes.Get<ActorsResolver>().allHeroes;
			foreach (Actor hero in actors) {
				// Slot 1 maps to Hero1 at index 0. A hero in slot 5 or above is left where it is.
				int heroSlot = hero.GetState ().slot - 1;

				if (heroSlot < sortedFormation.Count) {
					hero.GetView().MoveTo(UnityUtils.CutYAxis(sortedFormation[heroSlot].GetCfg().location.position));
					hero.GetState().targetPositionActual = false;
				}
			}
			
		}));
		base.Start();
	}
}
