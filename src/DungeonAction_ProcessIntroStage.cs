/*
 * Builds the steps for entering a room's intro stage when it starts. Input is blocked, any
 * upcoming combat is prepared, the shadow camera is set up and the flow moves toward the next
 * room. Heroes are then placed in one of three ways. An instant or tutorial intro snaps the camera
 * and spawns heroes at the entry formation. A short entry snaps the camera, spawns heroes at an
 * enter formation and walks them to the entry formation. Otherwise heroes run a sampled intro path
 * while the intro camera plays. Every path ends with a delay, statistics collection and heroes
 * being released.
 */
using UnityEngine;

public class DungeonAction_ProcessIntroStage : ActionSequence
{
	private DungeonContext ctx;

	private IntroStage introStage;

	private bool instant;

	public DungeonAction_ProcessIntroStage(DungeonContext ctx, IntroStage introStage, bool instant)
	{
		this.ctx = ctx;
		this.introStage = introStage;
		this.instant = instant;
	}

	public override void Start()
	{
		DungeonFlowResolver flow = ctx.processes.Get<DungeonFlowResolver>();
		DungeonStagesResolver stage = ctx.processes.Get<DungeonStagesResolver>();
		DungeonRoom room = flow.GetCurrentRoom();
		DungeonCameraController camera = ctx.processes.Get<DungeonCameraController>();
		// A non-empty prevRoomId marks entry from a specific earlier room; it chooses both the
		// entry formation and, on the short path, the enter formation.
		bool isShortEnter = 0 != introStage.GetCfg().prevRoomId.Length;
		Add(new DungeonAction_ChangeInputMode(ctx, CombatInputResolver.InputMode.BLOCKED));
		CombatStage comingCombatStage = stage.GetComingCombatStage();
		if (comingCombatStage != null)
		{
			Add(new DungeonAction_PrepareCombatStage(ctx, comingCombatStage, flow.GetCurrentRoom()));
		}
		// Sampled now, while building; the closures below apply viewcamPos and viewcamRot later,
		// when their steps run.
		flow.SampleViewCameraForSpecifiedRoom(flow.GetCurrentRoom(), out var viewcamPos, out var viewcamRot);
		Spawn[] enterFormation = null;
		Spawn[] entryFormation = ((!isShortEnter) ? flow.GetCurrentEntryFormationDefault() : flow.GetCurrentEntryFormationFromSpecifiedRoom(introStage.GetCfg().prevRoomId));
		Add(new ActionCall(delegate
		{
			camera.SetupShadowCamera(viewcamPos);
			flow.MoveTowardNextRoom();
		}));
		if (instant || ctx.app.coreCtx.isTutorialIntro)
		{
			Add(new ActionCall(delegate
			{
				camera.SetCameraLocation(viewcamPos, viewcamRot);
			}));
			Add(new DungeonAction_SpawnHeroesAtFormation(ctx, entryFormation));
		}
		else if (isShortEnter || introStage.GetCfg().useShortIntro)
		{
			Add(new ActionCall(delegate
			{
				camera.SetCameraLocation(viewcamPos, viewcamRot);
			}));
			// A short entry from a named room uses that room's enter formation; a config-flagged
			// short intro uses the formation tagged "Short".
			enterFormation = (isShortEnter ? flow.GetCurrentEnterFormationForSpecifiedRoom(introStage.GetCfg().prevRoomId) : flow.GetCurrentEnterFormationByTag("Short"));
			Add(new DungeonAction_SpawnHeroesAtFormation(ctx, enterFormation));
			Add(new ActionWait1Frame());
			Add(new DungeonAction_MoveHeroesToFormation(ctx, entryFormation, force: true));
		}
		else
		{
			Spawn[][] formationRun = flow.SampleIntroFormationRun(room);
			enterFormation = ctx.processes.Get<DungeonFlowResolver>().GetCurrentEnterFormationDefault();
			Add(new ActionCall(delegate
			{
				flow.SampleCameraForIntroAnimation(room, out var position, out var rotation);
				if (!instant)
				{
					camera.SetCameraLocation(position, rotation);
				}
			}));
			if (!instant)
			{
				Add(new ActionCall(delegate
				{
					camera.SetFarClippingPlane(1500f);
				}));
				Add(new DungeonAction_SpawnHeroesAtFormation(ctx, enterFormation));
				Add(new ActionWait1Frame());
				// Heroes run the intro path while the intro camera plays in parallel. The far clip
				// plane is 1500 during this and returns to 300 alongside the room-camera animation
				// and the final move to the entry formation.
				Add(new ActionAccord(new DungeonAction_MoveHeroesToFormation(ctx, formationRun), new DungeonAction_AnimateIntroCamera(ctx, flow.GetCurrentRoom(), 0.025f)));
				Add(new ActionAccord(new ActionCall(delegate
				{
					camera.SetFarClippingPlane(300f);
				}), flow.GetRoomCameraAnimationAction(flow.GetCurrentRoom(), DungeonAction_AnimateRoomCamera.Direction.FromIntroCorridor), new DungeonAction_MoveHeroesToFormation(ctx, entryFormation, force: true)));
			}
		}
		Add(new ActionDelay(200f));
		Add(new ActionCall(delegate
		{
			ctx.processes.Get<DungeonStatisticsResolver>().checkTime = true;
		}));
		Add(new DungeonAction_CollectCombatStatistics(ctx, DungeonStatisticsResolver.CheckPoint.START_COMBAT));
		// After the intro, heroes leave resolver control and lose their HP-change immunity.
		Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, delegate(Actor a)
		{
			a.GetState().underResolverControl = false;
			a.GetState().immunity.forChangeHp = false;
		}));
		base.Start();
	}
}
