/*
 * Tracks per-actor combat relations: who attacked whom and how much, each actor's chosen ability
 * target, a short list of recent victims, and reusable area buffers for AOE placement. It also
 * hands out increasing taunt and id counters, with 1 as the first value of each. The maps are
 * keyed by actor, and lookups create missing entries as needed.
 */
using System;
using System.Collections.Generic;



public class ActorsStatistics {

	public class AttackInfo {
		public int amount;
		public int taunt;

		public AttackInfo() {
			amount = 0;
			taunt = 0;
		}
	}

	public int nextTaunt { get { return ++_nextTaunt; } }

	public int nextId { get { return ++_nextId; } }

	/// <summary>
	/// Only entries keyed by this actor are removed; it can still appear inside other actors'
	/// attacker maps and victim lists.
	/// </summary>
	public void RemoveActor(Actor actor) {
		_attackers.Remove(actor);
		_targetsForAbilityAttack.Remove(actor);
		_victims.Remove(actor);
		_bufferAoeOrderedPositions.Remove(actor);
		_bufferAoeRandomPositions.Remove(actor);
	}
	
	public void RemoveAttackers(Actor actor) {
		_attackers.Remove(actor);
	}

	/// <summary>
	/// Creates missing entries and returns the live record, so callers update amount and taunt on
	/// it directly.
	/// </summary>
	public AttackInfo ExpandAttackers(Actor target, Actor actor) {
		if (!_attackers.ContainsKey(target)) {
			_attackers[target] = new Dictionary<Actor, AttackInfo>();
		}
		var tattackers = _attackers[target];
		if (!tattackers.ContainsKey(actor)) {
			tattackers[actor] = new AttackInfo();
		}
		return tattackers[actor];
	}

	//for self heal or in aoe ondamage
	public void AddVictim(Actor target, Actor actor) {
		List<Actor> victims;
		if(!_victims.TryGetValue(actor, out victims)) {
			victims = _victims[actor] = new List<Actor>();
		}
		if(MAX_IN_VICTIMS_LIST == victims.Count) {
			victims.RemoveAt(0);
		}
		victims.Remove(target); 
		victims.Add(target); //target should be at the very end in case of self-heal
	}
	public List<Actor> GetVictims(Actor actor) {
		List<Actor> victims;
		if(!_victims.TryGetValue(actor, out victims)) {
			victims = _victims[actor] = new List<Actor>();
		}
		return victims;
	}

	/// <summary>
	/// Returns 0 for an unknown pair.
	/// </summary>
	public int WasAttacker(Actor target, Actor actor) {
		if (!_attackers.ContainsKey(target)) {
			return 0;
		}
		if (!_attackers[target].ContainsKey(actor)) {
			return 0;
		}
		return _attackers[target][actor].amount;
	}

	public int WasTauntAttacker(Actor target, Actor actor) {
		if (!_attackers.ContainsKey(target)) {
			return 0;
		}
		if (!_attackers[target].ContainsKey(actor)) {
			return 0;
		}
		return _attackers[target][actor].taunt;
	}

	/// <summary>
	/// A null target clears the actor's ability target.
	/// </summary>
	public void SetTargetForAbilityAttack(Actor target, Actor actor) {
		if(target == null) {
			_targetsForAbilityAttack.Remove(actor);
		} else {
			_targetsForAbilityAttack[actor] = target;
		}
	}

	public Boolean IsTargetForAbilityAttack(Actor target, Actor actor) {
		Actor abilityTarget = null;
		_targetsForAbilityAttack.TryGetValue(actor, out abilityTarget);
		return abilityTarget != null && abilityTarget == target;
	}

	/// <summary>
	/// Ordered and random placements use separate pools. Each actor keeps one list per pool until
	/// ClearAOEBuffers.
	/// </summary>
	public List<Area> GetAOEBuffer(Actor actor, Boolean random)
	{
		List<Area> buffer = null;
		var pool = random ? _bufferAoeRandomPositions : _bufferAoeOrderedPositions;
		if (!pool.TryGetValue(actor, out buffer))
		{
			buffer = pool[actor] = new List<Area>();
		}
		return buffer;
	}

	public void ClearAOEBuffers()
	{
		_bufferAoeRandomPositions.Clear();
		_bufferAoeOrderedPositions.Clear();
	}

	private int _nextTaunt;

	private int _nextId;

	private Dictionary<Actor, Dictionary<Actor, AttackInfo>> _attackers = new Dictionary<Actor, Dictionary<Actor, AttackInfo>>();
	// owner-target
	private Dictionary<Actor, Actor> _targetsForAbilityAttack = new Dictionary<Actor, Actor>();

	private Dictionary<Actor, List<Actor>> _victims = new Dictionary<Actor, List<Actor>>();

	private static int MAX_IN_VICTIMS_LIST = 4;

	private Dictionary<Actor, List<Area>> _bufferAoeOrderedPositions = new Dictionary<Actor, List<Area>>();
	private Dictionary<Actor, List<Area>> _bufferAoeRandomPositions = new Dictionary<Actor, List<Area>>();
}
