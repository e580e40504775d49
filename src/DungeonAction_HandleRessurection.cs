/*
 * Runs the hero resurrection sequence. Combat input is blocked first. Then the bomb and kill
 * timeline, the resurrect effect and the "Revive" sound are queued together. Afterwards control of
 * monsters and heroes returns to normal logic, combat input is restored and the revive buttons are
 * reset. All steps are queued in Start before base.Start runs them in order.
 */
using UnityEngine;

public class DungeonAction_HandleRessurection : ActionSequence
{
    private DungeonContext _ctx;
    private App.Configuration _appConf;

    public DungeonAction_HandleRessurection(DungeonContext ctx)
    {
        _ctx = ctx;
        _appConf = ctx.app.conf;
    }

    /// <summary>
    /// Timeline with config-driven times: wait bombTimeSec, set off the bomb, wait half of
    /// resurrectTimeAfterBombSec, kill weak monsters, wait the other half, spawn heroes in the
    /// resurrection formation, then wait out the blinking duration.
    /// </summary>
    private GameAction GetResurrectLogicAction()
    {
        ActionSequence sequence = new ActionSequence();

        sequence.Add(new ActionDelaySec(_appConf.resurrect.bombTimeSec));
        sequence.Add(new DungeonAction_ResurrectBomb(_ctx));
        sequence.Add(new ActionDelaySec(_appConf.resurrect.resurrectTimeAfterBombSec / 2.0f));

        sequence.Add(
            new DungeonAction_DoWithAllActors(_ctx, Team.MONSTERS, delegate(Actor a)
            {
                // Monsters left under 2 hp after the bomb are killed, unless they are immune for
                // revive.
                if (a.GetState().hp < 2.0f && !a.GetState().immunity.forRevive)
                {
                    _ctx.processes.Get<ActorsResolver>().KillActor(a);
                }
            }
        ));

        sequence.Add(new ActionDelaySec(_appConf.resurrect.resurrectTimeAfterBombSec / 2.0f));

        sequence.Add(
            new DungeonAction_SpawnHeroesAtFormation(_ctx,
                _ctx.processes.Get<DungeonFlowResolver>().GetResurrectionFormationForCurrentRoom(), 
                _appConf.resurrect.resurrectBlinkingDurationSec
            )
        );

        // Keeps the sequence running until the spawned heroes finish blinking.
        sequence.Add(new ActionDelaySec(_appConf.resurrect.resurrectBlinkingDurationSec));
    
        return sequence;
    }

    public override void Start()
    {
        // Looked up now and captured by the final ActionCall.
        CombatInputResolver input = _ctx.processes.Get<CombatInputResolver>();
        
        Add(new DungeonAction_ChangeInputMode(_ctx, CombatInputResolver.InputMode.BLOCKED));

        Add(new ActionAccord(new GameAction[] {
            GetResurrectLogicAction(),
            new DungeonAction_ResurrectEffect(_ctx),
            new ActionCall( () => { SoundManager.PlaySound("Revive"); } )
        }));

        // Releases monsters from resolver control after the resurrection.
        Add(new DungeonAction_DoWithAllActors(_ctx, Team.MONSTERS, delegate(Actor a)
        {
            a.GetState().underResolverControl = false;
        }));

        Add(new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, delegate(Actor a)
        {
            a.GetState().underResolverControl = false;
            // Heroes also lose hp-change immunity here, so they can take damage again only after
            // the sequence.
            a.GetState().immunity.forChangeHp = false;
        }));

        // activate input
        Add(new DungeonAction_ChangeInputMode(_ctx, CombatInputResolver.InputMode.COMBAT));
        Add(new ActionCall(delegate ()
        {
            // Runs after combat input is restored: all revive buttons are deactivated but left
            // visible.
            input.reviveButtons.DeactivateAll();
            input.reviveButtons.SetVisibleAll(true);
        }));

        base.Start();
    }
}
