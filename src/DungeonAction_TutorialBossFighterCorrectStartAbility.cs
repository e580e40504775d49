/*
 * Lets the tutorial boss fighter's ability start only when it is dropped close enough to the boss.
 * While running, it listens to drop, kill and update events from ActorsResolver. Each update
 * reselects the fighter if nothing is selected. A drop near the boss removes the fighter's
 * tutorial modification, starts the ability at the drop point and finishes the action. The fighter
 * being killed, or either actor found dead when a drop arrives, also finishes it, and Release
 * detaches all three handlers.
 */
using UnityEngine;

public class DungeonAction_TutorialBossFighterCorrectStartAbility : GameAction
{
    private DungeonContext _ctx;
    private Actor _actor;
    private Actor _boss;
    private Dungeon_TutorialCustomCombat.CustomCombatState _tutorialState;
    private Dungeon_FirelordCustomCombat.CustomCombatState _state;
    CombatInputResolver _inputResolver;
    float _deltaDropSqr;

    public DungeonAction_TutorialBossFighterCorrectStartAbility(DungeonContext ctx, Dungeon_TutorialCustomCombat.CustomCombatState tutorialState, Dungeon_FirelordCustomCombat.CustomCombatState state)
    {
        _ctx = ctx;
        _state = state;
        _tutorialState = tutorialState;
        _inputResolver = _ctx.processes.Get<CombatInputResolver>();
        // The configured distance is squared once here so drops can be compared with sqrMagnitude;
        // a setting of 2 gives a limit of 4.
        _deltaDropSqr = _tutorialState.tutorial.GetCfg().bossCombatDeltaDropAbility;
        _deltaDropSqr = _deltaDropSqr * _deltaDropSqr;
    }

    void Handle_ActorKilled(Actor target)
    {
        if(target == _actor)
        {
            Finish();
        }
    }

    public void Handle_AbilityDrop(Actor actor, ActorAbilityProfile profile, Vector3 position)
    {
        if(!_actor.isAlive || !_boss.isAlive)
        {
            Finish();
            return;
        }
        // The drop point keeps only x and z to match the 2D obstacle position. A drop 1.5 from the
        // boss gives 2.25, under 4, and is accepted; 2.5 gives 6.25, so nothing is started and the
        // action keeps waiting.
        var position2D = new Vector2(position.x, position.z);
        if((position2D - _boss.GetState().obstacle.position).sqrMagnitude < _deltaDropSqr)
        {
            // The drop handler is detached before anything else so this accepted drop is handled
            // once, and the modification change is committed before StartAbility runs.
            _ctx.processes.Get<ActorsResolver>().events.OnAbilityDrop -= Handle_AbilityDrop;
            _actor.GetState().confMgr.RemoveModification(_tutorialState.bossFighterMod);
            _actor.GetState().confMgr.CommitModifications();
            profile.positionActual = true;
            profile.position = position;
            _ctx.processes.Get<ActorsResolver>().abilityResolver.StartAbility(actor, profile);
            Finish();
        }
    }

    void Handle_Update()
    {
        if(_inputResolver.selectedActor == null)
        {
            _inputResolver.selectedActor = _actor;
        }
    }

    public override void Start()
    {
        // Both actors are read at Start rather than in the constructor, so the combat states must
        // hold them by the time this action starts.
        _actor = _tutorialState.bossFighter.actor;
        _boss = _state.boss.actor;
        if(!_actor.isAlive || !_boss.isAlive)
        {
            Finish();
            return;
        }
        _ctx.processes.Get<ActorsResolver>().events.OnAbilityDrop += Handle_AbilityDrop;
        _ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;
        _ctx.processes.Get<ActorsResolver>().events.OnUpdate += Handle_Update;
        base.Start();
    }

    protected override void Release()
    {
        _ctx.processes.Get<ActorsResolver>().events.OnAbilityDrop -= Handle_AbilityDrop;
        _ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;
        _ctx.processes.Get<ActorsResolver>().events.OnUpdate -= Handle_Update;
        base.Release();
    }
}
