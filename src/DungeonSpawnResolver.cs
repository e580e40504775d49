/*
 * Builds the timed action chains that run a dungeon combat: placing monsters before the fight,
 * spawning each wave at chosen points with rally targets, waiting on each wave's win condition,
 * bringing in the boss and closing the fight. GenerateProcessCombat is the main assembler and
 * combines the other Generate methods into one ActionSequence. Actors created by pre-spawn actions
 * are collected in recentPrespawns and stay under resolver control until that sequence hands them
 * to the AI. The static helpers turn comma-separated monster lists into references, roll how many
 * monsters each spawn gets, and collect the distinct monster kinds a stage uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class DungeonSpawnResolver : GameProcess
{
	/// <summary>
	/// Lets a boss-specific combat replace the generic flow with its own pre-spawn and combat
	/// sequences and report its own progress.
	/// </summary>
	public interface ICustomCombat
	{
		float GetCombatProgress();
		GameAction GetPrespawnSequence();
		GameAction GetCombatSequence();
	}

	/// <summary>
	/// Wave number shown for the running combat; it is set by each wave's ActionCall and reset to 0
	/// at the end of combat.
	/// </summary>
	public  int         currentWave;
	/// <summary>
	/// Actors placed by pre-spawn actions, kept here until EnableAIForRecentPrespawns releases
	/// them; GenerateProcessCombat reads its count when it builds the plan.
	/// </summary>
	public  List<Actor> recentPrespawns = new List<Actor>();
	private DungeonContext _ctx;

	/// <summary>
	/// Static, so every instance and method shares these buffers; each user clears them before its
	/// own run of RandomUtils.GetUniqueElement picks.
	/// </summary>
	private static List<Spawn> _bufferWaveSpawns = new List<Spawn>();
	private static List<Spawn> _bufferInstantSpawns = new List<Spawn>();

	public float       currentCombatProgress { get; set; }
	public ICustomCombat customCombat { get; set; }

	public DungeonSpawnResolver(DungeonContext ctx)
	{
		_ctx = ctx;

		this.currentCombatProgress = 0f;
	}

	public void EnableAIForRecentPrespawns()
	{
		// Only releases the actors; the list keeps them until ClearRecentPrespawnsList is called,
		// which GenerateProcessCombat does right after this call.
		foreach (Actor a in this.recentPrespawns) {
			a.GetState().underResolverControl = false;
			_ctx.processes.Get<ActorsResolver>().PrepareToCombat(a);
		}
	}

	protected override void Release()
	{
		base.Release();
	}

	public void ClearRecentPrespawnsList()
	{
		this.recentPrespawns.Clear();
	}

	public GameAction GenerateSpawnSequenceForSpecifiedBoss(DungeonRoom room, CombatStage.Boss boss, bool preSpawn)
	{
		DungeonFlowResolver flow = _ctx.processes.Get<DungeonFlowResolver>();
		ClassMonsterRef bossRef = GetMonsterRef(boss.bossId);
		// An unknown boss id still yields a valid one-frame action, so any sequence built around
		// it keeps running.
		if (bossRef == null) {
			return new ActionWait1Frame();
		}
		
		MonsterSpawnProfile pfl = new MonsterSpawnProfile()
		{
			reference = bossRef,
			useSpawnPoint = true,
			spawnPoint = flow.GetEnemyBossSpawnForSpecifiedRoom(room),
			preSpawn  = boss.preSpawn
		};

		return new DungeonAction_SpawnMonster(
			_ctx, 
			pfl, (bossActor) => { 
					// Decided by the boss config flag, not the preSpawn argument; a pre-spawned
					// boss is held like other pre-spawns and remembers its spawn point in
					// bossSpawn.
					if (boss.preSpawn) {
						bossActor.GetState().underResolverControl = true;
						recentPrespawns.Add(bossActor);
						bossActor.GetState().bossSpawn = pfl.spawnPoint;
					}
				});
	}
	
	public GameAction GeneratePassingConditionForSpecifiedSpawn(CombatStage.Spawn spawn)
	{
		switch (spawn.objective) {
		case CombatStage.Spawn.Objective.KillAll:
			// Healers are turned into attackers first, so a wave whose last survivors are healers
			// can still be finished.
			ActionSequence sequenceOfDouble = new ActionSequence();
			sequenceOfDouble.Add(new DungeonAction_TurningHealersToAttackers(_ctx));
			sequenceOfDouble.Add(new DungeonAction_WaitAllMonstersKilled(_ctx)); 
			return sequenceOfDouble;

		case CombatStage.Spawn.Objective.TimeLimit:
			// objectiveParam holds seconds and is parsed with the invariant culture, then scaled
			// by 1000 for ActionDelay, so "30" becomes 30000; the wave passes on that delay or on
			// all monsters killed, whichever ActionWaitFirst sees first.
			return new ActionWaitFirst(new ActionDelay(float.Parse(spawn.objectiveParam, System.Globalization.CultureInfo.InvariantCulture) * 1000f), new DungeonAction_WaitAllMonstersKilled(_ctx));
		}

		// Any objective other than KillAll or TimeLimit stops sequence building with an exception.
		throw new Exception("Invalid params");
	}
	
	public GameAction GeneratePassingConditionForSpecifiedBoss(CombatStage.Boss boss)
	{
		return new DungeonAction_WaitAllMonstersKilled(_ctx); 
	}
	
	/// <summary>
	/// Waits for turned and resurrecting monsters to settle and converts healers before waiting for
	/// the last kill; currentWave returns to 0 only after all monsters are dead.
	/// </summary>
	public ActionSequence GenerateEndOfCombat()
	{
		return new ActionSequence(
			new DungeonAction_WaitTurnEvilMonsters(_ctx),
			new DungeonAction_WaitResurrectEnd(_ctx),
			new DungeonAction_TurningHealersToAttackers(_ctx),
			new ActionWait1Frame(),
			new DungeonAction_WaitAllMonstersKilled(_ctx),
			new ActionCall(()=>{ currentWave = 0; }));
	}


	public GameAction GenerateEndOfCombat(string bossId)
	{
		ActionSequence seqtuence = GenerateEndOfCombat();
		// Added after the reset call, so the boss kill is reported only once the whole
		// end-of-combat chain has finished.
		seqtuence.Add(new ActionCall(()=>{ _ctx.app.socialHandler.ReportKilledBoss(bossId, false); }));
		return seqtuence;
	}

	public ICustomCombat CreateCustomCombat(CombatStage stage, DungeonRoom room)
	{	
		CombatStage.Configuration cfg = stage.GetCfg();
		// Selection uses only the boss id; a stage without a matched boss falls through to the
		// tutorial check, which can return null, meaning the generic flow is used.
		if (cfg.boss != null)
		{
			if ("gnoll_boss_1" == cfg.boss.bossId || "gnoll_boss_2" == cfg.boss.bossId){
				return new Dungeon_GnollCustomCombat(_ctx, stage, room);
			}
			else if ("firelord" == cfg.boss.bossId || "firelord_dungeon" == cfg.boss.bossId){
				return new Dungeon_FirelordCustomCombat(_ctx, stage, room);
			}
			else if ("ogre_boss" == cfg.boss.bossId){
				return new Dungeon_OgreCustomCombat(_ctx, stage, room);
			}
			else if ("lizard_boss" == cfg.boss.bossId){
				return new Dungeon_LizardCustomCombat(_ctx, stage, room);
			}
			else if ("goblin_boss_f" == cfg.boss.bossId){
				return new Dungeon_GoblinCustomCombat(_ctx, stage, room);
			}
			else if ("icedemon_dungeon" == cfg.boss.bossId){
				return new Dungeon_IcedemonCustomCombat(_ctx, stage, room);
			}
			else if ("dark_knight" == cfg.boss.bossId){
				return new Dungeon_DarkknightCustomCombat(_ctx, stage, room);
			}
		}

		return CreateTutorialCustomCombat(stage, room);
	}

	public ICustomCombat CreateTutorialCustomCombat(CombatStage stage, DungeonRoom room)
	{	
		CombatStage.Configuration cfg = stage.GetCfg();
		// Needs all three: the game is in tutorial mode, the stage has a tutorial config, and its
		// tutorial stage equals the current tutorial stage.
		if (_ctx.app.coreCtx.isTutorial && cfg.tutorial != null && (_ctx.app.coreCtx.tutorial.stage == stage.GetCfg().tutorial.stage))
		{
			return new Dungeon_TutorialCustomCombat(_ctx, stage, room);
		}

		return null;
	}

	public List<GameAction> GenerateGeneralPreSpawnSequence(CombatStage.Configuration combat, DungeonRoom room, bool custom)
	{
		List<GameAction> waves = new List<GameAction>();
	
		// Custom mode uses only the first custom wave tagged "prespawn"; the normal mode adds one
		// action per entry of preSpawns.
		if (custom  && combat.customWaves != null) {
			CombatStage.Spawn spawn = GetWaveByTag(combat.customWaves, "prespawn");
			if (spawn != null)
			{
				List<MonsterSpawnProfile> monsters = GenerateMonsterSpawnProfiles(spawn);
				waves.Add(GeneratePreSpawnSequence(room, spawn, monsters));
			}
		} else if (!custom && combat.preSpawns != null)
		{
			for (int i = 0; i < combat.preSpawns.Length; i++)
			{
				waves.Add(GeneratePreSpawnSequence(room, combat.preSpawns[i]));
			}
		}

		// A pre-spawned boss is appended after the regular pre-spawns in either mode.
		if (combat.boss != null && combat.boss.preSpawn)
		{
			waves.Add(GenerateSpawnSequenceForSpecifiedBoss(room, combat.boss, true));
		}

		return waves;
	}
	
	public GameAction GeneratePreSpawnSequence(DungeonRoom room, CombatStage.Spawn cfg)
	{
		return GeneratePreSpawnSequence(room, cfg, GenerateMonsterSpawnProfiles(cfg));
	}
	
	public GameAction GeneratePreSpawnSequence(DungeonRoom room, CombatStage.Spawn cfg, List<MonsterSpawnProfile> monsters)
	{
		ActionSequence wave = new ActionSequence();

		DungeonFlowResolver flow = _ctx.processes.Get<DungeonFlowResolver>();
		// The spawn tag from config is first passed through the flow resolver, and the room's
		// pre-spawn points are looked up by the tag it returns.
		string prespawnTag = flow.RevalidateActualPreSpawnTag(room, cfg.spawnPoint);
		Spawn[] spawnPoints = flow.GetEnemyPreSpawnsForSpecifiedRoom(room, prespawnTag);
		
		int i = 0;


		_bufferWaveSpawns.Clear();

		// Each profile is changed in place to a pre-spawn at a point drawn from spawnPoints, and
		// its actor is held under resolver control and put in recentPrespawns when spawned.
		monsters.ForEach((pfl) => { 
			// Settings for spawning
			pfl.preSpawn        = true;
			pfl.useSpawnPoint   = true;
			pfl.spawnPoint      = RandomUtils.GetUniqueElement(_bufferWaveSpawns, spawnPoints);

			wave.Add(
				new DungeonAction_SpawnMonster(
					_ctx, 
					pfl, (actor) => { 
						actor.GetState().underResolverControl = true;
						recentPrespawns.Add(actor);
					})
				);
			i++;
		});

		return wave;
	} 
	
	public GameAction GenerateSpawnSequence(DungeonRoom room, CombatStage.Spawn cfg)
	{
		return GenerateSpawnSequence(room, cfg, GenerateMonsterSpawnProfiles(cfg));
	}
	
	public GameAction GenerateSpawnSequence(DungeonRoom room, CombatStage.Spawn cfg, List<MonsterSpawnProfile> monsters)
	{
		ActionSequence wave = new ActionSequence();

		DungeonFlowResolver flow = _ctx.processes.Get<DungeonFlowResolver>();
		string wavesTag = flow.RevalidateActualWaveSpawnTag(room, cfg.spawnPoint);
		string instantTag = flow.RevalidateActualInstantSpawnTag(room, cfg.spawnPoint);
		Spawn[] spawnPoints = flow.GetEnemyWaveSpawnsForSpecifiedRoom(room, wavesTag);
		Spawn[] instantSpawnPoints = flow.GetEnemyInstantSpawnsForSpecifiedRoom(room, instantTag);
		Area[] rallyPointsInArea = flow.GetRallyPointsInAreaForSpecifiedRoom(room);
		
		int i = 0;
		int j = 0;
				

		// Both buffers are cleared before this wave's picks begin, one for the regular points and
		// one for the instant points.
		_bufferWaveSpawns.Clear();
		_bufferInstantSpawns.Clear();

		monsters.ForEach((pfl) => {
			// Settings for spawning
			pfl.preSpawn = false;
			bool skipRally = false;

			// Normal monsters take a regular wave point and keep the whole array as alternatives;
			// Instant monsters take an instant point and skip the rally step.
			switch (pfl.reference.spawnScenario) {
				case SpawnScenario.Normal:
					pfl.useSpawnPoint = true;
					pfl.spawnPoint = RandomUtils.GetUniqueElement(_bufferWaveSpawns, spawnPoints);
					pfl.alternativeSpawnPoints = spawnPoints;
					break;

				case SpawnScenario.Instant:
					pfl.useSpawnPoint = true;
					skipRally = true;
					pfl.spawnPoint = RandomUtils.GetUniqueElement(_bufferInstantSpawns, instantSpawnPoints);
					break;
			}

			if (!skipRally) {
				pfl.useRallyPoint = true;
				// The rally target comes from the flow resolver for the chosen spawn point, so it
				// follows whichever point was picked above.
				pfl.rallyPoint = flow.GetRallyPointForSpecifiedWaveSpawn(pfl.spawnPoint).GetCfg().location.position;
				// Only used when the room has visible-area rally points and the monster's
				// reference allows moving in the area.
				pfl.useRallyPointInVisibleArea = 0<rallyPointsInArea.Length && pfl.reference.moveInArea;
				if (pfl.useRallyPointInVisibleArea){
					// j counts only monsters that rally, so the area points are handed out in
					// turn: with 3 points, rallying monsters 0 to 4 get points 0, 1, 2, 0, 1.
					pfl.rallyPointInVisibleArea = rallyPointsInArea[j%rallyPointsInArea.Length].GetCfg().location.position;
				}
				j++;
			}

			wave.Add(new DungeonAction_SpawnMonster(
					_ctx, 
					pfl, (actor) => { }));

			// Each monster is followed by a one-frame wait, a random delay between minDelaySec and
			// maxDelaySec, and a wait for resurrections to end, so a wave comes in one monster at
			// a time.
			wave.Add(new ActionWait1Frame());
			wave.Add(new ActionDelaySec(UnityEngine.Random.Range(cfg.minDelaySec, cfg.maxDelaySec)));
			wave.Add(new DungeonAction_WaitResurrectEnd(_ctx));
			i++;
		});
		
		return wave;
	}

	private  bool BossExists(CombatStage.Configuration combat)
	{
		return combat.boss != null;
	}
	
	/// <summary>
	/// This and the next predicate are exclusive: a configured boss is either pre-spawned or
	/// spawned after the waves.
	/// </summary>
	private  bool BossHasBeenPrespawned(CombatStage.Configuration combat)
	{
		return combat.boss != null && combat.boss.preSpawn;
	}

	private  bool BossNeedToBeSpawnedAfterWavesComplete(CombatStage.Configuration combat)
	{
		return combat.boss != null && !combat.boss.preSpawn;
	}

	/// <summary>
	/// The plan is built now but runs later, so values read here, such as the number of recent
	/// pre-spawns, are fixed at build time while the ActionCalls act at run time.
	/// </summary>
	public GameAction GenerateProcessCombat(CombatStage stage, CombatStage.Configuration combat)
	{
		List<GameAction> processActions = new List<GameAction>();
		DungeonFlowResolver flow = _ctx.processes.Get<DungeonFlowResolver>();
		
		// Pre-spawned monsters may be started with Injuring. So, we deleted it
		if (stage.GetCfg().prespawnedMonstersWaitInjuring) {
			processActions.Add(new ActionCall(()=>{_ctx.processes.Get<ActorsResolver>().nextHitDoesntMiss = true; }));
			processActions.Add(
				new DungeonAction_DoWithAllActors(
					_ctx,
					Team.MONSTERS,
					(a) => { a.GetState().movingToVisibleArea=false; a.GetState().immunity.forChangeHp = false; }));
			processActions.Add(new DungeonAction_TeamWaitInjuring(_ctx, Team.MONSTERS, true));
		}

		int waveNumber = 0;
		int wavesAmount = stage.GetCfg().waves.Length;
		// A pre-spawn phase counts as one extra step of progress: with 3 waves and pre-spawns,
		// waves report 1/4, 2/4 and 3/4; with no pre-spawns they report 0/3, 1/3 and 2/3.
		float generalWaveAmount = recentPrespawns.Count>0?wavesAmount + 1:wavesAmount;
		float currentWaveProgression = recentPrespawns.Count>0?1f:0;
		string waveString = _ctx.GetMessage(DungeonContext.TypeMessage.WAVE);
		// Runs before the pre-spawn win conditions, so held pre-spawned monsters start fighting as
		// soon as the combat begins.
		processActions.Add(new ActionCall(()=>{ this.EnableAIForRecentPrespawns(); this.ClearRecentPrespawnsList(); }));

		// Ожидание начала зачистки спавна:
		ActionAccord actionConditionsForPreSpawns = new ActionAccord();
		for (int i = 0; combat.preSpawns != null && i < combat.preSpawns.Length; i++)
		{
			actionConditionsForPreSpawns.Add(GeneratePassingConditionForSpecifiedSpawn(combat.preSpawns[i]));
		}
		processActions.Add(actionConditionsForPreSpawns);

		// Генерация волн:

		if (!BossHasBeenPrespawned(combat)){
		foreach (CombatStage.Spawn wave in stage.GetCfg().waves)
		{
			if (0 < wave.delayBeforeSec)
			{
				processActions.Add(new ActionDelaySec(wave.delayBeforeSec));
			}
			
			// waveNumber and currentWaveProgression are captured by every wave's closure, so each
			// call moves on from the value left by the previous wave.
			processActions.Add(new ActionCall(()=>{ waveNumber++;
													 currentWave = waveNumber;
													 currentCombatProgress = (currentWaveProgression / generalWaveAmount);
													 currentWaveProgression++;
													}));

			processActions.Add(GenerateSpawnSequence(flow.GetCurrentRoom(), wave));
			processActions.Add(GeneratePassingConditionForSpecifiedSpawn(wave));
		}
		}


		if (BossNeedToBeSpawnedAfterWavesComplete(combat))
		{
			processActions.Add(GenerateSpawnSequenceForSpecifiedBoss(flow.GetCurrentRoom(), combat.boss, false));
			processActions.Add(new ActionDelay(100));
		}
		
		// The boss's kill condition is added whether it was pre-spawned or spawned after the
		// waves.
		if (BossExists(combat))
		{
			processActions.Add(GeneratePassingConditionForSpecifiedBoss(combat.boss));
		}
		
		processActions.Add(GenerateEndOfCombat());
		
		return new ActionSequence(processActions);
	}


	/*  This method checks spawnPoint, that is send as an argument; and if it will see that spawnPoint is wall, the method will try to find valid alternative.
	 * Actor may spawn at alternative position which is calculated based on original spawn point, but the hero or monster have a bigger radius of pathfinding grid.
	 * So, in this case, grid can see alternative position as CLEAR, while ActorConfiguration_Hero.RADIUS is a reason of spawning in the wall position :x
	 * @spawn    -  original spawn
	 * @alternative - may be null; if is not null - then we will try to find other valid spawn from alternative array.
	 * @RETURN   -  calculated variant of valid spawn. If there is no way to correct original, null will come back. This is a bad case if @alternative is not null, that couldn't be .
	 * @radius   -  pathfinder's hero radius, by default is ActorConfiguration_Hero.RADIUS
	 */
	public  Spawn GetValidSpawnPoint(Spawn spawn, Spawn[] alternative,  float radius, bool prespawn)
	{
		DungeonPathfindingResolver pathfinding = _ctx.processes.Get<DungeonPathfindingResolver>();

		if (!pathfinding.SpawnPointIsWall (spawn, radius, prespawn)) {
			return spawn;
		}
		
		if (alternative!=null) {
			
			// The original point is taken out of the candidates so it is not tested again.
			_bufferWaveSpawns.Clear();
			
			_bufferWaveSpawns.InsertRange (0, alternative); 
			_bufferWaveSpawns.Remove(spawn);

			while (0<_bufferWaveSpawns.Count) {
				Spawn s = RandomUtils.GetUniqueElement(_bufferWaveSpawns, alternative);
				if (!pathfinding.SpawnPointIsWall (s, radius, prespawn)) {
					return s;
				}
			}
		}
		
		
		return null;
	}

	/// <summary>
	/// Trims the raw id, so " goblin" from a list written with spaces after commas becomes
	/// "monster_goblin".
	/// </summary>
	public static  string GetMonsterId(string id)
	{
		return "monster_"+id.Trim();
	}

	private static  char[] delimiterChars = {','};
	public static  string[] SplitMonsterList( string  idsStr)
	{
		return idsStr.Split(delimiterChars);
	}

	/// <summary>
	/// Ids that have no matching reference are dropped without an error, so the result can be
	/// shorter than the list.
	/// </summary>
	public static  List<ClassMonsterRef> DeserializeMonsters(string idsStr)
	{
		List<ClassMonsterRef> monsters = new List<ClassMonsterRef>();
		string[] monstersArr = SplitMonsterList(idsStr);
		for (int i = 0; i < monstersArr.Length; i++)
		{
			ClassMonsterRef monsterRef = GetMonsterRef(monstersArr[i]);
			if (null != monsterRef)
			{
				monsters.Add(monsterRef);
			}
		}
		return monsters;
	}

	public static  ClassMonsterRef GetMonsterRef(string id)
	{
		ClassMonsterRef monsterRef = Reference.Find<ClassMonsterRef>(GetMonsterId(id));
		return monsterRef;
	}
	
	/// <summary>
	/// Unknown ids are skipped, so a spawn can produce fewer profiles than monsterIds has entries,
	/// or none.
	/// </summary>
	public static  List<MonsterSpawnProfile> GenerateMonsterSpawnProfiles(CombatStage.Spawn cfg)
	{
		List<MonsterSpawnProfile> monsters = new List<MonsterSpawnProfile>();
		for (int i = 0; i < cfg.monsterIds.Length; i++)
		{
			ClassMonsterRef monsterRef = GetMonsterRef(cfg.monsterIds[i]);
			if (null != monsterRef)
			{
				MonsterSpawnProfile pfl = new MonsterSpawnProfile();
				pfl.reference = monsterRef;
				monsters.Add(pfl);
			}
		}
		return monsters;
	}
	
	public static  void GenerateMonsterIds(CombatStage.Spawn spawn)
	{
		// The int overload of Random.Range excludes the maximum: min 2 and max 5 give 2, 3 or 4
		// monsters, and equal bounds give exactly that count.
		int amount = UnityEngine.Random.Range(spawn.monstersMin, spawn.monstersMax);

		string[] monstersArr = SplitMonsterList(spawn.monstersEssential);

		spawn.monsterIds = new string[amount];

		for (int j = 0; j < amount; j++)
		{
			// The essential list is repeated in turn: "a,b" with amount 3 gives a, b, a.
			spawn.monsterIds[j] = monstersArr[j % monstersArr.Length];
		}
	}

	/// <summary>
	/// Collects the distinct references from pre-spawns, waves, custom waves and the boss, keeping
	/// first-seen order; spawns are read from monstersEssential, not from the rolled monsterIds.
	/// </summary>
	public static  void AddAllNewMontersRef(List<ClassMonsterRef> monsters, CombatStage combat)
	{
		AddAllNewMonstersRef(monsters, combat.GetCfg().preSpawns);
		AddAllNewMonstersRef(monsters, combat.GetCfg().waves);
		AddAllNewMonstersRef(monsters, combat.GetCfg().customWaves);
		AddAllNewMonstersRef(monsters, combat.GetCfg().boss);
	}
	
	public static  void AddAllNewMonstersRef(List<ClassMonsterRef> monsters, CombatStage.Spawn[] spawns)
	{
		if (null == spawns)
		{
			return;
		}

		foreach(CombatStage.Spawn spawn in spawns) {
			List<ClassMonsterRef> monstersBySpawn = DeserializeMonsters(spawn.monstersEssential);
			monstersBySpawn.ForEach((m) => { if (!monsters.Contains(m)) monsters.Add(m); });
		}
	}
	
	public static  void AddAllNewMonstersRef(List<ClassMonsterRef> monsters, CombatStage.Boss boss)
	{
		if (null == boss)
		{
			return;
		}

		ClassMonsterRef monsterRef = GetMonsterRef(boss.bossId);
		if (null != monsterRef && !monsters.Contains(monsterRef))
		{
			monsters.Add(monsterRef);
		}
	}

	/// <summary>
	/// Returns the first spawn whose tags contain the tag, or null; spawns must not be null.
	/// </summary>
	public static  CombatStage.Spawn GetWaveByTag(CombatStage.Spawn[] spawns, string tag)
	{
		foreach(CombatStage.Spawn spawn in spawns) {
			if (spawn.tags.Contains(tag)) {
				return spawn;
			}
		}
		
		return null;
	}
}
