/*
 * Runs a group of actions side by side. Start starts every action at once, the group finishes
 * after each one has reported finishing, and it terminates as soon as any one terminates.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class ActorActionAccord : ActorAction
{
    protected List<GameAction> cmds = new List<GameAction>();
    protected int cmdsDone = 0;

    public ActorActionAccord(ActorsResolver resolver)
        : base(resolver)
    {
    }

    public ActorActionAccord(ActorsResolver resolver, List<GameAction> cmds)
        : base(resolver)
    {
        this.cmds = cmds;
    }

    public void Add(GameAction cmd)
    {
        // The list is fixed once started because Start subscribes only the actions present then.
        if ((int)actionState >= (int)ActionState.Started)
            throw new Exception("Adding new actions to sequences once it started is not supported currenly");

        cmds.Add(cmd);
    }

    public override void Start()
    {
        base.Start();

        // An empty group finishes at once, since no action would ever report done.
        if (cmds.Count == 0)
        {
            Finish();
            return;
        }

        foreach (var cmd in cmds)
        {
            cmd.OnFinish += CommandDone;
            cmd.OnTerminate += CommandTerminated;
            cmd.Start();
        }
    }

    private void CommandTerminated(GameAction cmd)
    {
        cmd.OnFinish -= CommandDone;
        cmd.OnTerminate -= CommandTerminated;

        Terminate();
    }

    private void CommandDone(GameAction cmd)
    {
        cmd.OnFinish -= CommandDone;
        cmd.OnTerminate -= CommandTerminated;

        // With three actions, Finish runs on the third report.
        ++cmdsDone;
        if (cmdsDone == cmds.Count)
            Finish();
    }

    public override void Terminate()
    {
        base.Terminate();
        // Only actions still in the Started state are told to terminate.
        cmds.ForEach(x => { if (x.actionState == ActionState.Started) x.Terminate(); });
    }

    protected override void Release()
    {
        // Unsubscribing here stops late action events from reaching a released group.
        cmds.ForEach(x => { x.OnFinish -= CommandDone; x.OnTerminate -= CommandTerminated; });
        base.Release();
    }
}
