/// <summary>
/// Queues the steps that follow a lost combat. Input is blocked and revive buttons hidden, then two
/// frames pass. If any hero is still present the sequence stops there. Otherwise monsters turn away
/// under resolver control with no target, music fades, three seconds pass, hero corpses are
/// cleared, the boss returns to its spawn point and the fail window opens.
/// </summary>
public class DungeonAction_HandleCombatFail : ActionSequence
{
	private DungeonContext _ctx;

	public DungeonAction_HandleCombatFail(DungeonContext ctx)
	{
		_ctx = ctx;
		CombatInputResolver input = ctx.processes.Get<CombatInputResolver>();
		Add(new DungeonAction_ChangeInputMode(_ctx, CombatInputResolver.InputMode.BLOCKED));
		Add(new ActionCall(delegate
		{
			input.reviveButtons.SetVisibleAll(val: false);
		}));
		Add(new ActionWait1Frame());
		Add(new ActionWait1Frame());
		Add(new ActionCall(delegate
		{
			if (0 < ctx.processes.Get<ActorsResolver>().allHeroes.Count)
			{
				// Calls Terminate on this whole sequence, not on the single step, so the later
				// steps are not meant to run.
				Terminate();
			}
		}));
		Add(new ActionWait1Frame());
		Add(new DungeonAction_DoWithAllActors(ctx, Team.MONSTERS, delegate(Actor a)
		{
			_ctx.processes.Get<ActorsResolver>().abilityResolver.TurnToBack(a);
			a.GetState().underResolverControl = true;
			a.GetState().target = null;
		}));
		Add(new ActionCall(delegate
		{
			_ctx.app.soundManager.StopMusicSoft(2.5f);
		}));
		Add(new ActionDelaySec(3f));
		Add(new ActionCall(delegate
		{
			_ctx.processes.Get<ActorsResolver>().RemoveHeroCadavres();
			_ctx.processes.Get<ActorsSpawner>().TeleportBossToSpawnPoint();
		}));
		Add(new DungeonAction_ShowFailWnd(_ctx));
	}

	public override void Start()
	{
		base.Start();
	}
}
