/*
 * Moves the heroes out of the room at the end of the tutorial outro. It takes them under resolver
 * control and marches them to the exit formation for the configured tutorial outro room. Then it
 * clears the transition flag and walks them along direct paths into that room. The steps are
 * queued in Start and run in order by base.Start.
 */
using UnityEngine;

public class DungeonAction_OutroTransition : ActionSequence
{
    private DungeonContext _ctx;

    public DungeonAction_OutroTransition(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    public override void Start()
    {
        DungeonFlowResolver flow = _ctx.processes.Get<DungeonFlowResolver>();
        // Both the exit formation and the paths target the room id from the tutorial config.
        Spawn[] spawns = flow.GetExitFormationToSpecifiedRoom(_ctx.app.conf.tutorial.firstEncounterOutroRoomId);
        Spawn[][] heroesPaths = flow.GetHeroesDirectPathToSpecifiedRoom(_ctx.app.conf.tutorial.firstEncounterOutroRoomId);

        Add(new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, delegate(Actor a)
        {
            // Clearing the target and taking resolver control keeps combat logic from steering the
            // heroes while they walk.
            a.GetState().underResolverControl = true;
            a.GetState().target = null;
            a.GetState().movingToTransitionPoint = true;
        }));

        Add(new DungeonAction_MoveHeroesToFormation(_ctx, spawns, false));

        Add(new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, delegate (Actor a)
        {
            // The flag is set only for the walk to the exit formation and cleared before the path
            // walk.
            a.GetState().movingToTransitionPoint = false;
        }));

        Add(new DungeonAction_MoveHeroesToFormation(_ctx, heroesPaths));

        base.Start();
    }
}
