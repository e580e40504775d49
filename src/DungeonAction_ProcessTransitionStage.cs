/*
 * Builds and runs the hand-over from a finished combat room to the next one. Start fills the
 * inherited action list in order: block input and take the heroes under resolver control, prepare
 * any coming combat stage, then either move straight between rooms or walk through a corridor, and
 * finally restore the heroes and return input to combat mode. Every room and formation lookup is
 * evaluated while the plan is built, before the queued MoveTowardNextRoom call changes the current
 * room, so all of them refer to the pair of rooms being left and entered.
 */
using UnityEngine;

public class DungeonAction_ProcessTransitionStage : ActionSequence {
	private DungeonContext ctx;
	private TransitionStage transitionStage;

	private float TransitionCameraSpeedFactor = 0.18f;

	/// <summary>
	/// Seconds the direct room-to-room camera lerp takes, as that lerp counts down by frame delta
	/// time.
	/// </summary>
	private float RoomToRoomCameraLerpTime = 2.0f;

	public DungeonAction_ProcessTransitionStage(DungeonContext ctx, TransitionStage transitionStage)
	{
		this.ctx = ctx;
		this.transitionStage = transitionStage;
	}

	public override void Start()
	{
		var flow = ctx.processes.Get<DungeonFlowResolver>();
		var stages = ctx.processes.Get<DungeonStagesResolver>();

		actions.Add(new DungeonAction_ChangeInputMode(ctx, CombatInputResolver.InputMode.BLOCKED));

		// Heroes lose colliders, visible health bars, their target and any active ability
		// influences, and become immune to hp changes for the move; the final group of actions
		// undoes all of this but the target.
		actions.Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, (a) => {
			a.GetView().ForceCollider(false);
			a.GetView().ForceHealthBar(HealthBar.ForcingMode.FORCE_HIDE);
			a.GetState().underResolverControl = true;
			a.GetState().target = null;
			a.GetState().immunity.forChangeHp = true;

			ctx.processes.Get<ActorsResolver>().abilityResolver.RemoveActorsInfluences(a);
		}));

		// Waits one frame, then until at least one hero exists.
		actions.Add(new ActionWait1Frame());
		actions.Add(new DungeonAction_WaitAtLeastOneHeroExists(ctx));

		// A combat stage is prepared in advance only when one is coming; otherwise this step is
		// skipped.
		var combatStage = stages.GetComingCombatStage();
		if (combatStage != null)
		{
			actions.Add(new DungeonAction_PrepareCombatStage(ctx, combatStage, flow.GetRoomNextToCurrent()));
		}

		// A null corridor means the rooms join directly, which selects between the two branches
		// below.
		var corridor = flow.GetCorridorForRoomsSpecified(flow.GetCurrentRoom(), flow.GetRoomNextToCurrent());
		var roomExitFormation = flow.GetExitFormationToNextRoom();
		var roomEntryFormation =  flow.GetEntryFormationForRoomNextToCurrent();

		if (corridor == null)
		{
			// -- Plan for room-2-room switch

			// actions after combat has finished, and before the room move has started
			actions.Add(new DungeonAction_Loot(ctx, ctx.app.coreCtx.isTutorialIntro));
			actions.Add(new DungeonAction_CollectCombatStatistics(ctx, DungeonStatisticsResolver.CheckPoint.FINISH_COMBAT));

			var directMoveSequence = flow.GetHeroesDirectPathToNextRoom();

			// The movingToTransitionPoint flag is set only while heroes reach the exit formation
			// and is cleared right after.
			actions.Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, (a) => {
				a.GetState().movingToTransitionPoint = true;
			}));

			actions.Add(new ActionWaitFirst(
				new DungeonAction_MoveHeroesToFormation(ctx, roomExitFormation, false),
				new DungeonAction_TeleportHeroesToFormation(ctx, roomExitFormation)
			));

			actions.Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, (a) => {
				a.GetState().movingToTransitionPoint = false;
			}));

			// moving heroes out of room and switching current room index accordingly
			if (transitionStage.GetCfg().isDirectTransition) {
				// A direct transition scrolls the camera between the two rooms' view poses while
				// the room index advances and heroes walk the direct path; otherwise the current
				// room plays its joining-room camera animation, then the next room plays its own.
				actions.Add(new ActionAccord(
					new DungeonAction_ScrollCameraToNextRoom(ctx, RoomToRoomCameraLerpTime),
					new ActionSequence(
						new ActionCall(() => { flow.MoveTowardNextRoom(); }),
						new DungeonAction_MoveHeroesToFormation(ctx, directMoveSequence)
					)
				));
			} else {
				actions.Add(new ActionAccord(
					new ActionSequence(
						flow.GetRoomCameraAnimationAction(flow.GetCurrentRoom(), DungeonAction_AnimateRoomCamera.Direction.ToJoiningRoom),
						flow.GetRoomCameraAnimationAction(flow.GetRoomNextToCurrent(), DungeonAction_AnimateRoomCamera.Direction.FromJoiningRoom)
					),
					new ActionSequence(
						new ActionCall(() => { flow.MoveTowardNextRoom(); }),
						new DungeonAction_MoveHeroesToFormation(ctx, directMoveSequence)
					)
				));
			}
		}

		// In the corridor branch, heroes gather at the exit formation while loot runs, then walk
		// the corridor under a following camera.
		if (corridor != null)
		{
			var corridorEntryFormation = flow.SampleTransitionFormation(corridor, 0.0f);
			var corridorMoveSequence = flow.SampleTransitionFormationRun(corridor);

			Vector3 fromPosition;
			Quaternion fromRotation;

			Vector3 toPosition;
			Quaternion toRotation;

			// note: camera position for transition is not relative to corridor,
			// so we don't need to calculate corridor position to get camera position
			flow.SampleCameraForTransition(corridor, out toPosition, out toRotation, 1.0f);
			flow.SampleCameraForTransition(corridor, out fromPosition, out fromRotation, 0.0f);

			actions.Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, (a) => {
				a.GetState().movingToTransitionPoint = true;
			}));

			var waitForHeroesToConfigure = new ActionWaitFirst(
				new DungeonAction_MoveHeroesToFormation(ctx, roomExitFormation, false),
				new DungeonAction_TeleportHeroesToFormation(ctx, roomExitFormation)
			);

			// Loot and the gathering at the exit formation are combined under ActionAccord here,
			// whereas the direct branch queues loot before any movement.
			actions.Add(new ActionAccord(
				// combat outro composite action
				new DungeonAction_Loot(ctx, ctx.app.coreCtx.isTutorialIntro),

				waitForHeroesToConfigure
			));

			actions.Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, (a) => {
				a.GetState().movingToTransitionPoint = false;
			}));

			// collect combat statistics before leaving room
			actions.Add(new DungeonAction_CollectCombatStatistics(ctx, DungeonStatisticsResolver.CheckPoint.FINISH_COMBAT));

			// The treasure-hunting mini-game, when configured, is activated before the corridor
			// walk and deactivated after it, so it spans only that walk.
			var hasMiniGame = transitionStage.GetCfg().hasMiniGame;
			if (hasMiniGame)
				actions.Add(new DungeonAction_ActivateTreasureHunting(ctx, transitionStage, corridor));

			actions.Add(new ActionAccord(
				new DungeonAction_MoveHeroesToFormation(ctx, corridorEntryFormation, true),
				flow.GetRoomCameraAnimationAction(flow.GetCurrentRoom(), DungeonAction_AnimateRoomCamera.Direction.ToTransitionCorridor)
			));

			actions.Add(new ActionAccord(
				new DungeonAction_MoveHeroesToFormation(ctx, corridorMoveSequence),
				new DungeonAction_AnimateTransitionCamera(ctx, corridor, TransitionCameraSpeedFactor)
			));

			if (hasMiniGame)
				actions.Add(new DungeonAction_DeactivateTreasureHunting(ctx, transitionStage, corridor));

			// MoveTowardNextRoom runs only here, after the corridor walk and before heroes move to
			// the next room's entry formation; that room's camera animation was already chosen
			// while the plan was built.
			actions.Add(new ActionAccord(
				flow.GetRoomCameraAnimationAction(flow.GetRoomNextToCurrent(), DungeonAction_AnimateRoomCamera.Direction.FromTransitionCorridor),
				new ActionSequence(
					new ActionCall(() => { flow.MoveTowardNextRoom(); }),
					new DungeonAction_MoveHeroesToFormation(ctx, roomEntryFormation, true)
				)
			));
		}

		// collecting combat statistics at the start of combat
		actions.Add(new DungeonAction_CollectCombatStatistics(ctx, DungeonStatisticsResolver.CheckPoint.START_COMBAT));

		// Undoes the opening restrictions, except that the cleared target stays null.
		actions.Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, (a) => {
			a.GetView().ForceCollider(true);
			a.GetView().ForceHealthBar(HealthBar.ForcingMode.DONT_FORCE);
			a.GetState().underResolverControl = false;
			a.GetState().immunity.forChangeHp = false;
		}));

		actions.Add(new DungeonAction_ChangeInputMode(ctx, CombatInputResolver.InputMode.COMBAT));

		base.Start();
	}
}

/// <summary>
/// Builds a single camera lerp from the current room's view pose to the next room's, sampled when
/// the action starts rather than when it is constructed.
/// </summary>
public class DungeonAction_ScrollCameraToNextRoom : ActionSequence
{
	private DungeonContext ctx;

	private float scrolltime;

	private Vector3 camPos_from;
	private Quaternion camRot_from;

	private Vector3 camPos_to;
	private Quaternion camRot_to;

	public DungeonAction_ScrollCameraToNextRoom(DungeonContext ctx, float scrolltime)
	{
		this.ctx = ctx;
		this.scrolltime = scrolltime;
	}

	override public void Start()
	{
		var flow = ctx.processes.Get<DungeonFlowResolver>();

		flow.SampleViewCameraForSpecifiedRoom(flow.GetCurrentRoom(), out camPos_from, out camRot_from);
		flow.SampleViewCameraForSpecifiedRoom(flow.GetRoomNextToCurrent(), out camPos_to, out camRot_to);

		actions.Add(new DungeonAction_LerpCamera(ctx, camPos_from, camRot_from, camPos_to, camRot_to, scrolltime));

		base.Start();
	}
}
