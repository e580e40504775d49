/*
 * Scripts a boss fight that repeats a melee stage followed by a magic stage until the boss dies.
 * The constructor copies three stage durations from the config into the shared CustomCombatState.
 * GetCombatSequence wakes the prespawns, waits for the boss and resolves its four custom abilities
 * into that state. The loop built from this creator gets a fresh stage pair from CreateAction each
 * cycle. Each stage changes the boss when it starts and undoes those changes in Release.
 */
using UnityEngine;

public class Dungeon_OgreCustomCombat : ActionCreator, DungeonSpawnResolver.ICustomCombat
{
    /// <summary>
    /// Shared by both stage actions. Its ability fields are null until the boss has been found, and
    /// the stages use them when they start.
    /// </summary>
    public class CustomCombatState
    {
        public CombatStage.Configuration combat;

        public SimpleActorHandler boss = new SimpleActorHandler();
        public ActorAbilityProfile swipe;
        public ActorAbilityProfile enrage;
        public ActorAbilityProfile magicStageBuff;
        public ActorAbilityProfile magicStageAttack;
        public DungeonRoom room;

        public float meleeStageDuration;
        public float meleeEnrageStageDuration;
        public float magicStageDuration;
    }

    private DungeonContext _ctx;
    
    private CustomCombatState _state    = new CustomCombatState();

    public Dungeon_OgreCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
    {
        _ctx         = ctx;
        _state.combat = stage.GetCfg();
        _state.room   = room;
        _state.meleeStageDuration = _state.combat.boss.stageDurations[0];
        _state.meleeEnrageStageDuration = _state.combat.boss.stageDurations[1];
        _state.magicStageDuration = _state.combat.boss.stageDurations[2];
    }

    public float GetCombatProgress()
    {
        // Progress is the fraction of HP lost: partHp 0.4 gives 0.6, and it is 0 while no boss
        // actor is known.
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

        seq.Add(new ActionCall(delegate {
            spawns.EnableAIForRecentPrespawns();
            spawns.ClearRecentPrespawnsList();
        }));

        var bossId = DungeonSpawnResolver.GetMonsterId(_state.combat.boss.bossId);
        seq.Add(new DungeonAction_WaitActorWithId(_ctx, bossId, actor =>
        {
            _state.boss.actor    = actor;
            // customAbilities needs at least four entries: indices 0 to 3 map to swipe, enrage,
            // magic buff and magic attack.
            _state.swipe        = actorsResolver.abilityResolver.CustomAbilityByRefId(actor,  _state.combat.boss.customAbilities[0]);
            _state.enrage       = actorsResolver.abilityResolver.CustomAbilityByRefId(actor,  _state.combat.boss.customAbilities[1]);
            _state.magicStageBuff  = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[2]);
            _state.magicStageAttack = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[3]);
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
        seq.Add( new DungeonAction_MeleeStage(_ctx, _state ));
        seq.Add(new DungeonAction_MagicStage(_ctx, _state));
        return seq;
    }
}

/// <summary>
/// Turns the boss into a caster for magicStageDuration. It applies the magic buff and swaps in the
/// hit and approach profiles from the magic attack's first attack profile, then ends after
/// DungeonAction_ActorWaitTimeForCast.
/// </summary>
public class DungeonAction_MagicStage : ActionSequence
{
    private DungeonContext _ctx;
    private Dungeon_OgreCustomCombat.CustomCombatState _state;
    private ActorApproachProfile _defaultApproachProfile;
    private ActorHitProfile _defaultHitProfile;
    ActorModification damageWhite;
    ActorModification damageMagic;

    public DungeonAction_MagicStage(DungeonContext ctx, Dungeon_OgreCustomCombat.CustomCombatState state)
    {
        _state = state;
        _ctx = ctx;
    }

    public override void Start()
    {
        // With the boss dead, the stage ends at once without adding children or touching the boss.
        if(!_state.boss.actor.isAlive)
        {
            Terminate();
            return;
        }

        var actorsResolver = _ctx.processes.Get<ActorsResolver>();
        actorsResolver.abilityResolver.ApplyAbility(_state.magicStageBuff, _state.boss.actor);
        // The current profiles are saved before they are swapped, so Release can put these exact
        // ones back.
        _defaultHitProfile = _state.boss.actor.GetState().hitProfile;
        _defaultApproachProfile = _state.boss.actor.GetState().approachProfile;
        _state.boss.actor.GetState().hitProfile = _state.magicStageAttack.attackProfiles[0].profile.hitProfile;
        _state.boss.actor.GetState().approachProfile = _state.magicStageAttack.attackProfiles[0].profile.approachProfile;

        Add( new ActionDelaySec( _state.magicStageDuration ) );
        Add( new DungeonAction_ActorWaitTimeForCast( _ctx, _state.boss.actor ) );

        base.Start();
    }

    protected override void Release()
    {
        // Restores only if Start ran, and only while the boss is alive and the ActorsResolver is
        // still in its started state.
        if(actionState == ActionState.Started)
        {
            var actorsResolver = _ctx.processes.Get<ActorsResolver>();
            if (_state.boss.actor.isAlive && actorsResolver.actionState == ActionState.Started)
            {
                actorsResolver.abilityResolver.RemoveAllTimeSatelites<ModificationSatelite>( _state.boss.actor, _state.magicStageBuff );
                _state.boss.actor.GetState().hitProfile = _defaultHitProfile;
                _state.boss.actor.GetState().approachProfile = _defaultApproachProfile;
            }
        }
        base.Release();
    }
}

/// <summary>
/// Gives the boss its swipe ability for meleeStageDuration, then enrages it with a dark red
/// highlight for meleeEnrageStageDuration, then ends after the cast wait.
/// </summary>
public class DungeonAction_MeleeStage : ActionSequence
{
    private DungeonContext _ctx;
    private Dungeon_OgreCustomCombat.CustomCombatState _state;
    private ActorAbilityProfile _enrageBuff;

    public DungeonAction_MeleeStage(DungeonContext ctx, Dungeon_OgreCustomCombat.CustomCombatState state)
    {
        _state = state;
        _ctx = ctx;
    }

    public override void Start()
    {
        if(!_state.boss.actor.isAlive)
        {
            Terminate();
            return;
        }
        var actorsResolver = _ctx.processes.Get<ActorsResolver>();
        // The cooldown is applied first, then the swipe is added for this stage only; Release
        // removes it again.
        _state.swipe.ApplyCoolDown(actorsResolver, _state.boss.actor);
        actorsResolver.abilityResolver.AddAbility(_state.swipe, _state.boss.actor, false);

        Add( new ActionDelaySec( _state.meleeStageDuration ) );
        Add( new ActionCall( delegate {
            // The boss may have died during the first delay; in that case the stage terminates
            // instead of enraging.
            if(_state.boss.actor.isAlive)
            {
                actorsResolver.abilityResolver.ApplyAbility(_state.enrage, _state.boss.actor);
                _state.boss.actor.GetView().SetConstantHighlight(new Color(0.3f, 0, 0, 1), 1);
            }
            else
            {
                Terminate();
            }
        } ) );
        Add( new ActionDelaySec( _state.meleeEnrageStageDuration ) );
        Add( new DungeonAction_ActorWaitTimeForCast( _ctx, _state.boss.actor ) );

        base.Start();
    }

    protected override void Release()
    {
        if(actionState == ActionState.Started)
        {
            // Undoes the stage only if it started and both the boss and the resolver are still
            // live: it removes the enrage modifications and the swipe, and resets the highlight to
            // black.
            var actorsResolver = _ctx.processes.Get<ActorsResolver>();
            if (_state.boss.actor.isAlive && actorsResolver.actionState == ActionState.Started)
            {
                actorsResolver.abilityResolver.RemoveAllTimeSatelites<ModificationSatelite>( _state.boss.actor, _state.enrage );
                actorsResolver.abilityResolver.RemoveAbility(_state.swipe, _state.boss.actor, false, false);
                _state.boss.actor.GetView().SetConstantHighlight(Color.black, 1);
            }
        }
        base.Release();
    }
}
