/*
 * Keeps per-dungeon statistics: play time, hero count at combat start, rewards, loot, experience
 * per reference id and ability casts per caster. Time grows on each application update while
 * checkTime is set; the handler is attached in Start and detached in Terminate.
 */
using System.Collections.Generic;

using UnityEngine;

public class DungeonStatisticsResolver : GameProcess
{
	public enum CheckPoint {
		START_COMBAT,
		FINISH_COMBAT,
	}

	private DungeonContext ctx;

	private  float                    _time;
	public   bool                     checkTime;

	public   int                      startAmountHeroInCombat;
	public   int                      amountKilledMonstersInDungeon;
	public   bool                     thereIsBagsInTransitions;
	public   bool                     bagsInTransitionsWasLost;
	public   Zenmetor.RuntimeDataProtection.Encrypted<int>   generalSoftInDungeon = 0;
	public   Zenmetor.RuntimeDataProtection.Encrypted<int>   generalHardInDungeon = 0;
	public   List<DungeonLoot.IItem>  lootItems       = new List<DungeonLoot.IItem>();
	public   List<DungeonLoot.Currency> lootCurrencies   = new List<DungeonLoot.Currency>();
	private  Dictionary<string, float>  _experiences = new Dictionary<string, float>();
	private  Dictionary<string, Dictionary<string, int>> _abilitiesCast = new Dictionary<string, Dictionary<string, int>>();

	public DungeonStatisticsResolver(DungeonContext ctx)
	{
		this.ctx = ctx;
	}
	
	private static Dictionary<string, int> emptyAbilityCounts  = new Dictionary<string, int>();
	
	private  void Hadle_Update()
	{
		if (this.checkTime) {
			// Adds each frame's deltaTime only while checkTime is set, so paused periods are left
			// out.
			_time += Time.deltaTime;
		}
	}
	
	public override void Start()
	{
		UnityApplication.Instance().OnUpdate += this.Hadle_Update;
		base.Start();
	}
	
	public override void Terminate()
	{
		// Only a started process detaches the update handler and terminates, so a second call does
		// nothing.
		if (this.actionState == ActionState.Started) {
			UnityApplication.Instance().OnUpdate -= this.Hadle_Update;
			base.Terminate();
		}
	}
	
	public int GetTimeInSeconds()
	{
		return Mathf.RoundToInt(_time);
	}

	public bool IsAllBagsInTransitionWasCollect()
	{
		return (this.thereIsBagsInTransitions && !this.bagsInTransitionsWasLost);
	}

	public int GetSoftReward()
	{
		return Mathf.CeilToInt((int)generalSoftInDungeon);
	}

	public int GetHardReward()
	{
		return Mathf.CeilToInt((int)generalHardInDungeon);
	}
	
	// Exp calculation/storage manipulations.
	public void AddXp(string refId, float xp)
	{
		if (_experiences.ContainsKey(refId)) {
			_experiences[refId] += xp;
			return;
		}
		_experiences[refId] = xp;
	}

	public int GetXp(string refId)
	{
		// Rounds up, so 12.2 accumulated experience gives 13; an unknown id gives 0.
		return _experiences.ContainsKey(refId) ? Mathf.CeilToInt(_experiences[refId]) : 0;
	}

	// Abilities calculation/storage manipulations.
	public void AddAbility(string refId, string abilityRefId)
	{
		if (!_abilitiesCast.ContainsKey(refId)) {
			_abilitiesCast[refId] = new Dictionary<string, int>();
		}
		
		if (_abilitiesCast[refId].ContainsKey(abilityRefId)) {
			_abilitiesCast[refId][abilityRefId]++;
		} else {
			_abilitiesCast[refId][abilityRefId] = 1;
		}
	}
	
	public Dictionary<string, int> GetAbilities(string refId)
	{
		// Ids with no casts get one shared static empty dictionary, not a new one per call.
		return _abilitiesCast.ContainsKey(refId) ? _abilitiesCast[refId] : emptyAbilityCounts;
	}

	public bool IsAnyAbilityUsed()
	{
		return _abilitiesCast.Count > 0;
	}

	public void CollectCombatStatistics(CheckPoint checkPoint)
	{
		switch (checkPoint) {
			case CheckPoint.START_COMBAT:
				startAmountHeroInCombat = ctx.processes.Get<ActorsResolver>().allHeroes.Count;
				break;
			case CheckPoint.FINISH_COMBAT:
				// Finishing a combat only asks ActorsResolver to collect experience; this class
				// stores nothing itself at that point.
				ctx.processes.Get<ActorsResolver>().CollectExperience();
				break;
		}
	}
}
