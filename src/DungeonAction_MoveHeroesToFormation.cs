/*
 * Action sequence that sends the living heroes to a formation and keeps running until each of them
 * reports a finished move. With a single formation, each hero goes to the spawn tagged
 * Hero1..Hero4 for its slot. It goes by a one-point forced path when force is set, or otherwise by
 * a Move call queued after a short delay. With a transition formation, each hero follows a fixed
 * multi-point path. Moving heroes get a speed override and are tracked in liveHeroes until
 * OnMoveFinished removes them and clears the override. A trigger added last ends the sequence once
 * the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonAction_MoveHeroesToFormation : ActionSequence
{
	private DungeonContext ctx;
	private Spawn[] formation;
	private Spawn[][] transitionFormation;
	private bool force;
	/// <summary>
	/// Heroes that were sent off and have not yet reported a finished move. The closing trigger
	/// waits for this list to become empty.
	/// </summary>
	private List<Actor> liveHeroes = new List<Actor>();
	/// <summary>
	/// Speed override shared by every moved hero and removed from each one on arrival. Its value is
	/// 7 for formation moves and 12.5 for corridor transitions.
	/// </summary>
	private ActorModification speedModification;

	public DungeonAction_MoveHeroesToFormation(DungeonContext ctx, Spawn[] formation, bool force)
	{
		this.ctx = ctx;
		this.formation = formation;
		this.force = force;
	}

	public DungeonAction_MoveHeroesToFormation(DungeonContext ctx, Spawn[][] transitionFormation)
	{
		this.ctx = ctx;
		this.transitionFormation = transitionFormation;
	}

	public override void Start()
	{
		// Only the first constructor sets formation. When it is null, the transition mode is used.
		if (formation != null)
		{
			ProcessMovementToFormation();
		}
		else
		{
			ProcessCorridorTransition();
		}

		// This trigger is added after any delay and Move steps queued by SendHero, so they come
		// before it in the sequence. If no hero was sent, its condition already holds.
		Add(new ActionTrigger(() => liveHeroes.Count == 0));
		base.Start();
	}

	private void ProcessMovementToFormation ()
	{
		speedModification = new ActorModification (ActorProperty.SPEED, ActorOperator.ASSIGN, 7f);
		ActorsResolver actorsResolver = ctx.processes.Get<ActorsResolver> ();
		var sortedFormation = new List<Spawn> ();
		// Index 0..3 holds the spawn tagged Hero1..Hero4. FirstOrDefault leaves the default value
		// at an index whose tag no spawn carries.
		sortedFormation.Add (formation.FirstOrDefault (i => i.tags.Contains ("Hero1")));
		sortedFormation.Add (formation.FirstOrDefault (i => i.tags.Contains ("Hero2")));
		sortedFormation.Add (formation.FirstOrDefault (i => i.tags.Contains ("Hero3")));
		sortedFormation.Add (formation.FirstOrDefault (i => i.tags.Contains ("Hero4")));
		// The handler is attached before any hero is sent, so it also catches a finish event
		// raised while a move is being started.
		actorsResolver.events.OnMoveFinished += Handle_ActorFinishedMoving;
		IList<Actor> actors = actorsResolver.allHeroes;

		foreach (Actor hero in actors) {
			// Slots are 1-based, so slot 1 maps to index 0 (Hero1). Only the upper bound is
			// checked: a hero in slot 5 or above is not sent.
			int heroSlot = hero.GetState ().slot - 1;

			if (heroSlot < sortedFormation.Count) {
				if (force) {
					SendHeroByFixedPath (hero, sortedFormation [heroSlot]);
				} else {
					SendHero (hero, sortedFormation [heroSlot], actors);
				}
			}
		}
	}

	private void ProcessCorridorTransition ()
	{
		speedModification = new ActorModification (ActorProperty.SPEED, ActorOperator.ASSIGN, 12.5f);
		var sortedFormation = new List<Spawn[]> ();
		// Exactly four paths are read, so transitionFormation must have at least four entries, one
		// per hero slot.
		sortedFormation.Add (transitionFormation [0]);
		sortedFormation.Add (transitionFormation [1]);
		sortedFormation.Add (transitionFormation [2]);
		sortedFormation.Add (transitionFormation [3]);
		ActorsResolver actorsResolver = ctx.processes.Get<ActorsResolver> ();
		actorsResolver.events.OnMoveFinished += Handle_ActorFinishedMoving;
		IList<Actor> actors = actorsResolver.allHeroes;

		foreach (Actor hero in actors) {
			int heroSlot = hero.GetState ().slot - 1;

			if (heroSlot < sortedFormation.Count) {
				SendHeroByFixedPath (hero, sortedFormation [heroSlot]);
			}
		}
	}

	private void SendHeroByFixedPath(Actor hero, List<Vector2> path)
	{
		if (hero != null && hero.isAlive)
		{
			// The hero is taken under control and the speed override is committed before ForceMove
			// starts the path.
			hero.GetState().underControl = true;
			hero.GetState().confMgr.AddModification(speedModification);
			hero.GetState().confMgr.CommitModifications();
			hero.GetAutopilot().ForceMove(path);

			// Only heroes actually sent are tracked. A null or dead hero is skipped and cannot
			// hold the trigger open.
			liveHeroes.Add(hero);
		}
	}

	private void SendHeroByFixedPath(Actor hero, Spawn[] spawns)
	{
		List<Vector2> path = new List<Vector2>();

		foreach (Spawn spawn in spawns)
		{
			// Each spawn becomes one waypoint, in array order, with its Y axis cut away.
			path.Add(UnityUtils.CutYAxis(spawn.GetCfg().location.position));
		}

		SendHeroByFixedPath(hero, path);
	}

	private void SendHeroByFixedPath(Actor hero, Spawn spawn)
	{
		List<Vector2> path = new List<Vector2>();
		path.Add(UnityUtils.CutYAxis(spawn.GetCfg().location.position));

		SendHeroByFixedPath(hero, path);
	}

	private void SendHero(Actor hero, Spawn target, IList<Actor> heroes)
	{
		if (hero != null && hero.isAlive)
		{
			hero.GetState().underControl = true;
			hero.GetState().confMgr.AddModification(speedModification);
			hero.GetState().confMgr.CommitModifications();
			// Each hero queues its own 0.1 s delay before its Move step. With four heroes, the
			// sequence starts their moves one delay apart.
			Add(new ActionDelaySec(0.1f));
			// Move is given the spawn's full 3D position, while the fixed-path variants cut the Y
			// axis.
			Add(new ActionCall(()=> hero.GetAutopilot().Move(target.GetCfg().location.position)));
			liveHeroes.Add(hero);
		}
	}

	protected override void Release()
	{
		ctx.processes.Get<ActorsResolver> ().events.OnMoveFinished -= Handle_ActorFinishedMoving;

		base.Release();
	}

	private void Handle_ActorFinishedMoving(Actor hero)
	{
		// Any actor that finishes a move is removed, and removing one not in the list does
		// nothing. The speed override is cleared only on a living hero.
		liveHeroes.Remove(hero);

		if (hero != null && hero.isAlive)
		{
			hero.GetState().confMgr.RemoveModification(speedModification);
			hero.GetState().confMgr.CommitModifications();
		}
	}
}
