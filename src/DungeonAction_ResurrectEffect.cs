/*
 * Plays the configured resurrect effect at the centre of the resurrection formation and finishes
 * without waiting for it to end.
 */
using UnityEngine;

public class DungeonAction_ResurrectEffect : GameAction
{
    private DungeonContext _ctx;

    public DungeonAction_ResurrectEffect(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    private void Handle_Finish(GameAction cmd)
    {
        cmd.OnFinish -= Handle_Finish;
        Finish();
    }

    public override void Start()
    {
        base.Start();

        ActorFX fx = new ActorFX(DungeonUtils.LoadFXPrefab(_ctx.app.conf.globalEffects.resurrectEffectName));

        Spawn[] spawns = _ctx.processes.Get<DungeonFlowResolver>().GetResurrectionFormationForCurrentRoom();

        // The same midpoint of spawns 0 and 2 as the resurrect bomb, so the effect and the
        // explosion line up.
        Vector3 fxpos = spawns[0].GetCfg().location.position + (spawns[2].GetCfg().location.position - spawns[0].GetCfg().location.position) / 2;
        fx.Start(fxpos);

        // Finish runs right after the effect starts, so the action does not wait for it.
        Finish();
    }
}
