/*
 * Sets off an area bomb at the centre of the resurrection formation and shakes the camera, then
 * finishes right away.
 */
using UnityEngine;

public class DungeonAction_ResurrectBomb : GameAction
{
    private DungeonContext _ctx;

    public DungeonAction_ResurrectBomb(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    public override void Start()
    {
        base.Start();

        AOE_Bomb bomb = new AOE_Bomb();
        bomb.Init();

        Spawn[] spawns = _ctx.processes.Get<DungeonFlowResolver>().GetResurrectionFormationForCurrentRoom();

        // Midpoint of spawns 0 and 2, so the formation needs at least three spawns. For example,
        // (0,0,0) and (4,0,2) give (2,0,1).
        bomb.position = spawns[0].GetCfg().location.position + (spawns[2].GetCfg().location.position - spawns[0].GetCfg().location.position) / 2;
        
        // The bomb acts through the actors resolver with a null source and a value of 1.
        bomb.EmmitAction(_ctx.processes.Get<ActorsResolver>(), null, 1);

        // Shakes the camera only if a shaker exists, with arguments 1.5 and 0.4.
        CamShaker.ShakeIfExist(1.5f, 0.4f);

        Finish();
    }
}
