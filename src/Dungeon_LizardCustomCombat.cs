/*
 * Scripts a boss fight with two mirror phases, one at the 66 and one at the 33 percent HP mark. In
 * each phase the boss casts its first custom ability, is taken out of play and moved to a random
 * enemy wave spawn point of the room. A "mirror" wave then spawns with HP matched to the boss's
 * remaining fraction. Once those monsters die or 30 seconds pass, every other monster is killed
 * and the boss is brought back to fight. Both phases race the boss's death, and within a phase a
 * resurrect event can end it early.
 */
using UnityEngine;

public class Dungeon_LizardCustomCombat : DungeonSpawnResolver.ICustomCombat
{
    public class CustomCombatState
    {
        public CombatStage.Configuration combat;

        public SimpleActorHandler       boss    = new SimpleActorHandler();
        public DungeonRoom              room;
    }

    private DungeonContext _ctx;
    private CustomCombatState _state    = new CustomCombatState();
    /// <summary>
    /// Upper limit on each mirror phase before the remaining mirrors are killed.
    /// </summary>
    private const float MIRRORS_TIME_SEC = 30.0f;

    /// <summary>
    /// One mirror phase. partHp is a percentage divided by 100 for the wait, so 66 waits on a
    /// part-HP value of 0.66.
    /// </summary>
    class DungeonAction_HpPartSequence : ActionSequence
    {
        private DungeonContext _ctx;
        private CustomCombatState _state;
        private int _partHp;
        private DungeonEventsResolver _eventsResolver;
        public DungeonAction_HpPartSequence(DungeonContext ctx, CustomCombatState state, int partHp)
        {
            _state = state;
            _ctx   = ctx;
            _partHp = partHp;
            _eventsResolver = _ctx.processes.Get<DungeonEventsResolver>();
        }

        private void KillAllMirrors()
        {
            var actorsResolver = _ctx.processes.Get<ActorsResolver>();
            // Iterates a copy of allActors, so the loop is unaffected if KillActor changes the
            // collection. It kills every monster-team actor other than the boss, not only the
            // mirror wave.
            var actors = new System.Collections.Generic.List<Actor>(actorsResolver.allActors);
            foreach (var a in actors)
            {
                if (a.GetState().originTeam == Team.MONSTERS && a != _state.boss.GetActor())
                {
                    actorsResolver.KillActor(a);
                }
            }
        }

        private void SetMirrorsHp()
        {
            var actorsResolver = _ctx.processes.Get<ActorsResolver>();
            var actors = new System.Collections.Generic.List<Actor>(actorsResolver.allMonsters);
            foreach (var a in actors)
            {
                if (a.GetState().originTeam == Team.MONSTERS && a != _state.boss.GetActor())
                {
                    // Each non-boss monster gets the boss's HP fraction of its own max HP: a boss
                    // at 0.6 and a mirror with 500 max HP gives 300.
                    float val = _state.boss.GetActor().GetState().partHp;
                    a.GetState().hp = val * a.GetState().conf.maxHP;
                }
            }
        }

        public override void Start()
        {
            // The phase's actions are added only when it starts, and this first one holds the rest
            // back until the HP threshold is reached.
            Add(new DungeonAction_ActorWaitPartHp(_ctx, _state.boss, _partHp / 100.0f));

            var waitFirst = new ActionWaitFirst();
            var seq = new ActionSequence();
            seq.Add(new DungeonAction_ActorApplyCustomAbility(_ctx, _state.boss, _state.combat.boss.customAbilities[0]));
            seq.Add(new ActionCall(delegate {
                _state.boss.GetActor().GetState().underResolverControl = true;
                _state.boss.GetActor().GetState().target = null;
            }));
            seq.Add(new ActionDelaySec(1.0f));
            seq.Add(new DungeonAction_ActorTeleportAway(_ctx, _state.room, _state.boss));
            seq.Add(new DungeonAction_BossSpawnCustomWave(_ctx, _state.boss, _state.combat, _state.room, "mirror"));
            // One frame passes between spawning the wave and setting its HP, giving the new actors
            // a frame to appear among allMonsters.
            seq.Add(new ActionWait1Frame());
            seq.Add(new ActionCall(delegate {
                SetMirrorsHp();
            }));
            // Ends on whichever comes first: the monster wait with the boss excepted, or
            // MIRRORS_TIME_SEC. The kill step after it clears any mirrors left by a timeout.
            var waitMirrorsDeadOrTimeout = new ActionWaitFirst();
            waitMirrorsDeadOrTimeout.Add(new DungeonAction_WaitAllMonstersKilledWithExeption(_ctx, _state.boss));
            waitMirrorsDeadOrTimeout.Add(new ActionDelaySec(MIRRORS_TIME_SEC));
            seq.Add(waitMirrorsDeadOrTimeout);
            seq.Add(new ActionCall(delegate
            {
                KillAllMirrors();
            }));
            seq.Add(new ActionDelaySec(1.5f));
            seq.Add(new DungeonAction_ActorTeleportBack(_ctx, _state.room, _state.boss));
            waitFirst.Add(seq);
            // Races the whole phase. Whichever branch finishes first ends it, and on a resurrect
            // the boss's flags are restored here rather than by the teleport back.
            var seqRessurect = new ActionSequence();
            seqRessurect.Add(new ActionTrigger(() => _eventsResolver.isRessurect));
            seqRessurect.Add(new ActionCall(delegate
            {
                DungeonAction_ActorTeleportBack.ReturnActorInNormalState(_state.boss);
            }));
            waitFirst.Add(seqRessurect);
            Add(waitFirst);
            base.Start();
        }
    }

    /// <summary>
    /// Acts only while the boss is alive and the room has at least one enemy wave spawn; otherwise
    /// it changes nothing and runs as an empty sequence.
    /// </summary>
    class DungeonAction_ActorTeleportAway : ActionSequence
    {
        private DungeonContext _ctx;
        private IActorHandler _actorHandler;
        private Actor _actor;
        private DungeonRoom _room;

        public DungeonAction_ActorTeleportAway(DungeonContext ctx, DungeonRoom room, IActorHandler actorHandler)
        {
            _ctx = ctx;
            _actorHandler = actorHandler;
            _room = room;
        }

        public override void Start()
        {
            _actor = _actorHandler.GetActor();
            var spawns = _ctx.processes.Get<DungeonFlowResolver>().GetEnemyWaveSpawnsForSpecifiedRoom(_room, string.Empty);
            if (_actor.isAlive && spawns.Length > 0)
            {
                var state = _actor.GetState();
                // These flags take the boss out of aggro lists, make it immune to HP changes and
                // leave it without a target while it is away.
                state.invisibleForAggroList = true;
                state.movingToTransitionPoint = true;
                state.targetPositionActual = true;
                state.underResolverControl = true;
                state.target = null;
                state.immunity.forChangeHp = true;

                _actor.GetView().position = RandomUtils.GetElement(spawns).GetCfg().location.position;
                _ctx.processes.Get<ActorsResolver>().RemoveTarget(_actor);
                _actor.GetView().ForceHealthBar(HealthBar.ForcingMode.FORCE_HIDE);
            }
            base.Start();
        }
    }

    /// <summary>
    /// Brings the boss back with a target, facing it, under a two-second "spawn" stun, then
    /// restores its normal state.
    /// </summary>
    class DungeonAction_ActorTeleportBack : ActionSequence
    {
        private DungeonContext _ctx;
        private IActorHandler _actorHandler;
        private Actor _actor;

        public DungeonAction_ActorTeleportBack(DungeonContext ctx, DungeonRoom room, IActorHandler actorHandler)
        {
            _ctx = ctx;
            _actorHandler = actorHandler;
        }

        public override void Start()
        {
            _actor = _actorHandler.GetActor();
            if (_actor.isAlive)
            {
                var state = _actor.GetState();
                state.target = _ctx.processes.Get<ActorsResolver>().CheckAggroList(_actor);
                var pathfinding = _ctx.processes.Get<DungeonPathfindingResolver>();
                bool isValidPoint;
                var position = pathfinding.FindNearestPositionForTeleport(_actor, out isValidPoint, state.approachProfile.attackDistance);
                // If no valid point is found within attack distance, any teleport position is
                // taken instead.
                if(!isValidPoint)
                {
                    position = pathfinding.FindAnyPositionForTeleport(_actor, out isValidPoint);
                }
                _actor.GetView().MoveTo(position); // Чтобы выбрать позицию в близи нынешней так, чтобы она проходила как валидная точка
                _actor.GetView().LookAt3DPosition(state.target.GetView().position);

                var stun = new ActorStunProfile();
                stun.animProfile = new ActorAnimationProfile() { animationName = "spawn", time = 2.0f };
                stun.type      = ActorStunProfile.Type.STUN;
                stun.withEffect = 0;
                _actor.GetAutopilot().Stun(stun);
                ReturnActorInNormalState(_actor);
            }
            base.Start();
        }

        /// <summary>
        /// Static so the resurrect branch can call it with just the handler. It acts only on a
        /// living boss: it clears resolver control, aggro invisibility, the visible-area move flag
        /// and HP immunity, and stops forcing the health bar.
        /// </summary>
        public static void ReturnActorInNormalState(IActorHandler actorHandler)
        {
            var actor = actorHandler.GetActor();
            var state = actor.GetState();
            if (state.isAlive)
            {
                state.underResolverControl = false;
                state.invisibleForAggroList = false;
                state.movingToVisibleArea = false;
                state.immunity.forChangeHp = false;
                actor.GetView().ForceHealthBar(HealthBar.ForcingMode.DONT_FORCE);
            }
        }
    }

    public Dungeon_LizardCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
    {
        _ctx         = ctx;
        _state.combat = stage.GetCfg();
        _state.room   = room;
    }

    public float GetCombatProgress()
    {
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

        seq.Add(new ActionCall(delegate {
            spawns.EnableAIForRecentPrespawns();
            spawns.ClearRecentPrespawnsList();
        }));

        var bossId = DungeonSpawnResolver.GetMonsterId(_state.combat.boss.bossId);
        // The phases below are built now but read the boss through the shared handler only when
        // they start, after this wait has stored the actor.
        seq.Add(new DungeonAction_WaitActorWithId(_ctx, bossId, actor =>
        {
            _state.boss.actor = actor;
        }));

        // The two phases run in order, 66 then 33, and the pair races the boss's death, so the
        // boss dying ends the race.
        seq.Add(new ActionWaitFirst(new ActionSequence(
                    new DungeonAction_HpPartSequence(_ctx, _state, 66),
                    new DungeonAction_HpPartSequence(_ctx, _state, 33)),
                    new DungeonAction_ActorWaitDeath(_ctx, _state.boss) ));

        seq.Add( new DungeonAction_WaitAllMonstersKilled(_ctx) );
        seq.Add( _ctx.processes.Get<DungeonSpawnResolver>().GenerateEndOfCombat(bossId) );
        return seq;
    }
}
