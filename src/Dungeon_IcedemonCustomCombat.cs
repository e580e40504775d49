/*
 * Scripts a boss fight that alternates a fire stage and a stone stage until the boss dies. The
 * constructor copies the stage durations and enrage period from the stage config into the shared
 * CustomCombatState. GetCombatSequence waits for the boss actor, resolves its five custom
 * abilities into that state and wakes the prespawned monsters. It then races a loop of stage pairs
 * against the boss's death, before waiting for the remaining monsters and ending the combat. The
 * loop is given this creator, so each pair comes from CreateAction.
 */
using UnityEngine;

public class Dungeon_IcedemonCustomCombat : ActionCreator, DungeonSpawnResolver.ICustomCombat
{
    /// <summary>
    /// Shared by the stage actions; its ability fields stay null until the boss actor has been
    /// found.
    /// </summary>
    public class CustomCombatState
    {
        public CombatStage.Configuration combat;

        public SimpleActorHandler boss = new SimpleActorHandler();
        public ActorAbilityProfile fireBreath;
        public ActorAbilityProfile stomp;
        public ActorAbilityProfile stoneStageBuff;
        public ActorAbilityProfile stoneStageBuff3;
        public ActorAbilityProfile lifeSteal;
        public DungeonRoom room;

        public float fireStageDuration;
        public float stoneStageDuration;
        public int stoneStageEnragePeriod;
    }

    private DungeonContext _ctx;
    private int _cycleNumber = 0;

    private CustomCombatState _state    = new CustomCombatState();

    public Dungeon_IcedemonCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
    {
        _ctx         = ctx;
        _state.combat = stage.GetCfg();
        _state.room   = room;
        _state.fireStageDuration = _state.combat.boss.stageDurations[0];
        _state.stoneStageDuration = _state.combat.boss.stageDurations[1];
        _state.stoneStageEnragePeriod = _state.combat.boss.enragePeriod;
    }

    public float GetCombatProgress()
    {
        // Progress is the fraction of HP the boss has lost, so partHp 0.25 gives 0.75; it is 0
        // while no boss actor is known.
        return (_state.boss.GetActor() == null) ? 0.0f : 1.0f - _state.boss.actor.GetState().partHp;
    }

    public GameAction GetPrespawnSequence()
    {
        return new ActionSequence(_ctx.processes.Get<DungeonSpawnResolver>().GenerateGeneralPreSpawnSequence(_state.combat, _state.room, true));
    }

    public GameAction GetCombatSequence()
    {
        var seq = new ActionSequence();
        
        var spawns = _ctx.processes.Get<DungeonSpawnResolver>();
        var actorsResolver = _ctx.processes.Get<ActorsResolver>();
        var bossId = DungeonSpawnResolver.GetMonsterId(_state.combat.boss.bossId);
        seq.Add(new DungeonAction_WaitActorWithId(_ctx, bossId, actor =>
        {
            _state.boss.actor    = actor;
            // customAbilities needs at least five entries, indices 0 to 4, for these lookups.
            _state.fireBreath    = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[0]);
            _state.stomp         = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[1]);
            _state.stoneStageBuff  = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[2]);
            _state.stoneStageBuff3 = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[3]);
            _state.lifeSteal     = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[4]);

            _state.fireBreath.attackProfiles[0].profile.hitProfile.offHand = new ActorHitOneHandProfile() { empty = 1 };
            _state.lifeSteal.attackProfiles[0].profile.hitProfile.offHand  = new ActorHitOneHandProfile() { empty = 1 };
        }));

        seq.Add(new ActionCall(delegate {
            spawns.EnableAIForRecentPrespawns();
            spawns.ClearRecentPrespawnsList();
        }));

        seq.Add(new ActionWaitFirst(
            new ActionLoop(this),
            new DungeonAction_ActorWaitDeath(_ctx, _state.boss) ));

        seq.Add( new DungeonAction_WaitAllMonstersKilled(_ctx) );
        seq.Add( _ctx.processes.Get<DungeonSpawnResolver>().GenerateEndOfCombat(bossId) );
        return seq;
    }

    public GameAction CreateAction()
    {
        var seq = new ActionSequence();
        seq.Add( new DungeonAction_IcedemonFireStage(_ctx, _state, _cycleNumber ));
        seq.Add(new DungeonAction_IcedemonStoneStage(_ctx, _state, _cycleNumber));
        // The counter rises once per created pair, so the first pair gets cycle 0, the next 1, and
        // so on.
        _cycleNumber++;
        return seq;
    }
}
