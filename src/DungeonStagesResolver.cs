/*
 * Orders a dungeon encounter's stages and turns them into one running action sequence, keeping an
 * index of the current stage as that sequence moves on. CreateStages must run first: it loads and
 * sorts the stages, rolls the monster ids of every combat spawn, builds the dungeon flow and
 * caches which monsters each room uses. The query methods then read the stage list and
 * currentStage to find the current, last or coming combat, per-room monster lists, the largest
 * count of each monster kind and an overall progress percentage that adds the spawn resolver's
 * progress within the current combat.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using UnityEngine;

public class DungeonStagesResolver : GameProcess
{
	private     DungeonContext ctx;
	private     ActionSequence stagesSequence;
	private     List<DungeonStage> stages;
	private     Dictionary<string, List<ClassMonsterRef>> monstersRef;
	/// <summary>
	/// Index into stages of the stage being played, advanced by the ActionCall added after each
	/// stage; it can reach stages.Count after the last stage.
	/// </summary>
	private     int currentStage;
	/// <summary>
	/// Cached on the first call to GetMonstersMaximums and never rebuilt.
	/// </summary>
	private Dictionary<string, int> _monstersStatistic;

	public DungeonStagesResolver(DungeonContext ctx)
	{
		this.ctx = ctx;
	}

	public List<DungeonStage> CreateStages()
	{
		this.stages = ctx.entities.FindEntitiesByTags<DungeonStage>(ctx.encounter.id).ToList();
		// Ascending zOrderInQueue; List.Sort is not stable, so stages with equal values keep no
		// set order.
		this.stages.Sort(delegate(DungeonStage i1, DungeonStage i2) {
			if (i1.GetCfg().zOrderInQueue < i2.GetCfg().zOrderInQueue) {
				return -1;
			} else if (i1.GetCfg().zOrderInQueue > i2.GetCfg().zOrderInQueue) {
				return 1;
			}
			return 0;
		});

		for (int i = 0; i < stages.Count; i++)
		{
			if (stages[i] is CombatStage)
			{
				// Monster ids are rolled once here, before the flow is built, so the statistics
				// and sequences built later all see the same roll.
				UpdateMonstersLists(stages[i] as CombatStage);
			}
		}

		ctx.processes.Get<DungeonFlowResolver>().BuildDungeonFlow(stages);
		// monstersRef is still null on this first call, so the per-room lists are computed now and
		// cached.
		this.monstersRef = GetAllMonstersRefByRooms();

		return stages;
	}

	private void UpdateMonstersLists(CombatStage stage)
	{
		for (int i = 0; i < stage.GetCfg().preSpawns.Length; i++)
		{
			CombatStage.Spawn spawn = stage.GetCfg().preSpawns[i];
			DungeonSpawnResolver.GenerateMonsterIds(spawn);
		}
		
		for (int i = 0; i < stage.GetCfg().waves.Length; i++)
		{
			CombatStage.Spawn wave = stage.GetCfg().waves[i];
			DungeonSpawnResolver.GenerateMonsterIds(wave);
		}

		for (int i = 0; i < stage.GetCfg().customWaves.Length; i++)
		{
			CombatStage.Spawn spawn = stage.GetCfg().customWaves[i];
			DungeonSpawnResolver.GenerateMonsterIds(spawn);
		}
	}
	
	public ActionSequence CreateStagesSequence()
	{
		this.stagesSequence = new ActionSequence();
		
		for (int i = 0; i < stages.Count; i++)
		{
			DungeonStage stage = stages[i];
			if (stage is IntroStage)
			{
				this.stagesSequence.Add(new DungeonAction_ProcessIntroStage(ctx, stage as IntroStage, ctx.app.conf.combat.instantIntro));
			}
			
			if (stage is OutroStage)
			{
				this.stagesSequence.Add(new DungeonAction_ProcessOutroStage(ctx, stage as OutroStage));
			}
			
			if (stage is TransitionStage)
			{
				this.stagesSequence.Add(new DungeonAction_ProcessTransitionStage(ctx, stage as TransitionStage));
			}
			
			if (stage is CombatStage)
			{
				this.stagesSequence.Add(new DungeonAction_ProcessCombatStage(ctx, stage as CombatStage));
			}
			
			// Added after every stage, of any kind; after the last one currentStage equals the
			// stage count, which GetLastCombat and GetCurrentStage clamp.
			this.stagesSequence.Add(new ActionCall(()=>{ currentStage++; }));
		}

		return stagesSequence;
	}

	public CombatStage GetLastCombat()
	{
		// Starts at the current stage, clamped to the last index, and walks back, so the current
		// stage counts if it is a combat.
		for (int i = Math.Min(this.currentStage, this.stages.Count - 1); i >= 0; i--)
		{
			CombatStage result = this.stages[i] as CombatStage;
			if (null != result)
			{
				return result;
			}
		}
		return null;
	}
	
	public List<CombatStage> GetCombatStages()
	{
		List<CombatStage> stages = new List<CombatStage>();

		for (int i = 0; i < this.stages.Count; i++)
		{
			CombatStage result = this.stages[i] as CombatStage;
			if (null != result)
			{
				stages.Add(result);
			}
		}
		return stages;
	}
	
	protected override void Release()
	{
		this.stagesSequence.Terminate();
		base.Release();
	}
	
	public List<DungeonStage> GetAllStages()
	{
		return this.stages;
	}
	
	public DungeonStage GetCurrentStage()
	{
		return this.stages[Math.Min(this.currentStage, this.stages.Count - 1)];
	}
	
	public CombatStage GetComingCombatStage()
	{
		// Includes the current stage, while GetNextCombatStage starts one past it.
		for (int i = this.currentStage; i < this.stages.Count; i++)
		{
			if (this.stages[i] is CombatStage)
			{
				return this.stages[i] as CombatStage;
			}
		}
		return null;
	}
	
	public CombatStage GetNextCombatStage()
	{
		for (int i = this.currentStage + 1; i < this.stages.Count; i++)
		{
			if (this.stages[i] is CombatStage)
			{
				return this.stages[i] as CombatStage;
			}
		}
		return null;
	}
	
	public Dictionary<string, List<ClassMonsterRef>> GetAllMonstersRefByRooms()
	{
		if (null != this.monstersRef) {
			return this.monstersRef;
		}
		
		Dictionary<string, List<ClassMonsterRef>> composition = new Dictionary<string, List<ClassMonsterRef>>();

		List<ClassMonsterRef> monsters = null;

		// Stages are walked in order and each combat stage adds its monsters to the room of the
		// latest intro or transition stage before it.
		for (int i = 0; i < stages.Count; i++)
		{
			TransitionStage transition = stages[i] as TransitionStage;
			IntroStage     intro = stages[i] as IntroStage;

			if (null != intro)
			{
				if (!composition.ContainsKey(intro.GetCfg().entryRoomId)){
					composition.Add(intro.GetCfg().entryRoomId, new List<ClassMonsterRef>());
				}
				monsters = composition[intro.GetCfg().entryRoomId]; 
			}

			if (null != transition)
			{
				if (!composition.ContainsKey(transition.GetCfg().targetRoomId)){
					composition.Add(transition.GetCfg().targetRoomId, new List<ClassMonsterRef>());
				}
				monsters = composition[transition.GetCfg().targetRoomId]; 
			}
			
			CombatStage combat = stages[i] as CombatStage;
			if (null != combat)
			{
				DungeonSpawnResolver.AddAllNewMontersRef(monsters, combat);
			}
		}

		return composition;
	}

	private static void AddMonsterStatisticFromSpawns(CombatStage.Spawn[] spawns, Dictionary<string, int> statistic)
	{
		foreach(CombatStage.Spawn spawn in spawns) {
			Dictionary<string, int> statisticBySpawn = new Dictionary<string, int>();
			
			foreach(string monsterid in spawn.monsterIds) {
				int currentValue = 0;
				statisticBySpawn.TryGetValue(monsterid, out currentValue);
				statisticBySpawn[monsterid] = currentValue + 1;
			}
			
			foreach(KeyValuePair<string,int> pair in statisticBySpawn) {
				int currentValue = 0;
				statistic.TryGetValue(pair.Key, out currentValue);
				
				// Keeps the largest count seen in any single spawn, not a sum: waves a,a,b and
				// a,b,b give a 2 and b 2.
				statistic[pair.Key] = (currentValue > pair.Value) ? currentValue : pair.Value;
			}	
		}
	}

	public Dictionary<string, int> GetMonstersMaximums()
	{
		if (null != _monstersStatistic) {
			return _monstersStatistic;
		}

		_monstersStatistic = new Dictionary<string, int>(10);
		for (int i = 0; i < stages.Count; i++)
		{
			CombatStage combat = stages[i] as CombatStage;
			if (combat == null) {
				continue;
			}

			AddMonsterStatisticFromSpawns(combat.GetCfg().preSpawns, _monstersStatistic);
			AddMonsterStatisticFromSpawns(combat.GetCfg().waves, _monstersStatistic);
			AddMonsterStatisticFromSpawns(combat.GetCfg().customWaves, _monstersStatistic);

			if (combat.GetCfg().boss != null) {
				// A boss counts once, and overwrites any count its id already had from the spawns.
				_monstersStatistic[combat.GetCfg().boss.bossId] = 1;
			}
		}
		
		return _monstersStatistic;
	}

	public List<ClassMonsterRef> GetAllMonstersRef()
	{
		List<ClassMonsterRef> monsters = new List<ClassMonsterRef>();

		List<CombatStage> stages = GetCombatStages();
		
		stages.ForEach((combat) => {
			DungeonSpawnResolver.AddAllNewMontersRef(monsters, combat);
		});

		return monsters;
	}
	
	public int GetProgress()
	{
		DungeonSpawnResolver spawnResolver = ctx.processes.Get<DungeonSpawnResolver>();

		float generalAmountOfCombat = 0;
		float currentProgression = -1;
		for (int i = 0; i < stages.Count; i++)
		{
			if (stages[i] is CombatStage)
			{
				// currentProgression becomes the number of combat stages before the first combat
				// at or after currentStage.
				if (-1 == currentProgression && i >= currentStage)
				{
					currentProgression = generalAmountOfCombat;
				}
				generalAmountOfCombat++;
			}
		}
		
		if ((generalAmountOfCombat == 0) || (currentProgression == -1))
		{
			return 100;
		}
		
		// For stages Intro, Combat, Transition, Combat, Outro with currentStage 2 and combat
		// progress 0.5, the result is floor(100 * (1 + 0.5) / 2) = 75; with no combat left the
		// code above returns 100.
		return Mathf.FloorToInt(100f * (currentProgression + spawnResolver.currentCombatProgress) / generalAmountOfCombat);
	}
}
