/*
 * Defines the goblin boss's health phases and its retreat. Each phase waits for a health threshold
 * and then applies the first custom ability. It then takes control of the boss, spawns a wave,
 * sends the boss to a random wave spawn point, hidden from aggro and hp-immune, and waits until
 * every other monster is dead. Finally it brings the boss back by way of a rally point. A
 * resurrection event races this script and, if it comes first, resets the boss's flags at once
 * through ReturnActorInNormalState.
 */
using UnityEngine;


public partial class Dungeon_GoblinCustomCombat : DungeonSpawnResolver.ICustomCombat
{
	private class DungeonAction_HpPartSequence : ActionSequence
	{
		private DungeonContext _ctx;
		private CustomCombatState _state;
		private int _partHp;
		private DungeonEventsResolver _eventsResolver;

		public DungeonAction_HpPartSequence(DungeonContext ctx, CustomCombatState state, int partHp)
		{
			_state = state;
			_ctx = ctx;
			_partHp = partHp;

			// Fetched once at construction, so the events resolver must already be registered when
			// the combat sequence is built.
			_eventsResolver = _ctx.processes.Get<DungeonEventsResolver>();
		}

		public override void Start()
		{
			Add(new DungeonAction_ActorWaitPartHp(_ctx, _state.boss, (float)_partHp / 100));
			Add(new ActionCall(() => {
				_state.progress = 1 - ((float)_partHp / 100);
			}));

			// The phase ends when either the scripted retreat finishes or the trigger sees a
			// resurrection.
			ActionWaitFirst waitComplex = new ActionWaitFirst();

			ActionSequence action = new ActionSequence();
			action.Add(new DungeonAction_ActorApplyCustomAbility(_ctx, _state.boss, _state.combat.boss.customAbilities[0]));
			action.Add(new ActionCall(() => {
				// The boss is put under resolver control with no target before the one-second
				// pause and the wave; GoAway keeps this and ReturnActorInNormalState clears it.
				_state.boss.GetActor().GetState().underResolverControl = true;
				_state.boss.GetActor().GetState().target = null;
			}));
			action.Add(new ActionDelaySec(1));
			action.Add(new DungeonAction_BossSpawnCustomWave(_ctx, _state.boss, _state.combat, _state.room, "boss_hp_" + 
				_partHp.ToString() + "_percent"));
			action.Add(new DungeonAction_ActorGoAway(_ctx, _state.room, _state.boss));
			action.Add(new DungeonAction_WaitAllMonstersKilledWithExeption(_ctx, _state.boss));
			action.Add(new DungeonAction_ActorGoBack(_ctx, _state.room, _state.boss));
			waitComplex.Add(action);

			ActionSequence resurrectReaction = new ActionSequence();
			resurrectReaction.Add(new ActionTrigger(() => 
			{
				return _eventsResolver.isRessurect;
			}));
			resurrectReaction.Add(new ActionCall(() =>
			{
				DungeonAction_ActorGoBack.ReturnActorInNormalState(_state.boss);
			}));
			waitComplex.Add(resurrectReaction);

			Add(waitComplex);
			base.Start();
		}
	}

	// -------------------------------------------------------------------------
	private class DungeonAction_ActorGoAway : ActionSequence
	{
		private DungeonContext _ctx;
		private IActorHandler _actorHandler;
		private Actor _actor;
		private DungeonRoom _room;

		public DungeonAction_ActorGoAway(DungeonContext ctx, DungeonRoom room, IActorHandler actorHandler)
		{
			_ctx = ctx;
			_actorHandler = actorHandler;
			_room = room;
		}

		public override void Start()
		{
			_actor = _actorHandler.GetActor();
			
			Spawn[] spawns = _ctx.processes.Get<DungeonFlowResolver>().GetEnemyWaveSpawnsForSpecifiedRoom(_room);

			// If the boss is dead or the room has no wave spawns, nothing is queued or changed.
			if (_actor.isAlive && spawns.Length > 0)
			{
				Actor.State state = _actor.GetState();
				state.invisibleForAggroList = true;
				Vector3 point = RandomUtils.GetElement(spawns).GetCfg().location.position;
				// Spawn positions are 3D; the movement target takes x and z as ground coordinates.
				state.targetPosition = new Vector2(point.x, point.z);
				state.movingToTransitionPoint = true;
				state.targetPositionActual = true;
				state.underResolverControl = true;
				state.target = null;
				_actor.GetView().ForceHealthBar(HealthBar.ForcingMode.FORCE_HIDE);
				_ctx.processes.Get<ActorsResolver>().RemoveTarget(_actor);

				Add(new DungeonAction_ActorWaitFinishMoving(_ctx, _actor));
				// On arrival a living boss becomes hp-immune and is removed as a target again, the
				// second RemoveTarget of this action.
				Add(new ActionCall(() => {
					if (state.isAlive)
					{
						state.movingToVisibleArea = true;
						state.immunity.forChangeHp = true;
						_ctx.processes.Get<ActorsResolver>().RemoveTarget(_actor);
					}
				}));
			}

			base.Start();
		}
	}
	
	// -------------------------------------------------------------------------
	private class DungeonAction_ActorGoBack : ActionSequence
	{
		private DungeonContext _ctx;
		private IActorHandler _actorHandler;
		private Actor _actor;
		private DungeonRoom _room;
		
		public DungeonAction_ActorGoBack(DungeonContext ctx, DungeonRoom room, IActorHandler actorHandler)
		{
			_ctx = ctx;
			_actorHandler = actorHandler;
			_room = room;
		}
		
		public override void Start()
		{
			_actor = _actorHandler.GetActor();
			
			Spawn[] spawns = _ctx.processes.Get<DungeonFlowResolver>().GetEnemyWaveSpawnsForSpecifiedRoom(_room);
			
			if (_actor.isAlive && spawns.Length > 0)
			{
				Actor.State state = _actor.GetState();
				
				Spawn spawn = RandomUtils.GetElement(spawns);

				Vector3 spawnPoint = spawn.GetCfg().location.position;
				// The view is moved to a random wave spawn, and the target position is set to that
				// spawn's rally point, which the boss heads for in god mode without resolver
				// control.
				_actor.GetView().MoveTo(new Vector2(spawnPoint.x, spawnPoint.z));
				
				Area rallyPoint = _ctx.processes.Get<DungeonFlowResolver>().GetRallyPointForSpecifiedWaveSpawn(spawn);
				Vector3 point = rallyPoint.GetCfg().location.position;
				state.targetPosition = new Vector2(point.x, point.z);
				state.targetPositionActual = true;
				state.movingToVisibleArea = true;
				state.immunity.forChangeHp = false;
				state.godMode = true;
				state.underResolverControl = false;

				Add(new DungeonAction_ActorWaitFinishMoving(_ctx, _actor));
				Add(new ActionCall(() => {
					ReturnActorInNormalState(_actor);
				}));
			}

			base.Start();
		}

		/// <summary>
		/// Also called from the resurrection branch of each phase; for a living actor it clears the
		/// control, aggro-hiding, hp-immunity, visibility and god-mode flags and stops forcing the
		/// health bar.
		/// </summary>
		public static void ReturnActorInNormalState(IActorHandler actorHandler){

			Actor actor = actorHandler.GetActor();
			Actor.State state = actor.GetState();
			if (state.isAlive)
			{
				state.underResolverControl = false;
				state.invisibleForAggroList = false;
				state.immunity.forChangeHp = false;
				state.movingToVisibleArea = false;
				state.godMode = false;
				actor.GetView().ForceHealthBar(HealthBar.ForcingMode.DONT_FORCE);
			}
		}
	}
}
