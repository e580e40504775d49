/*
 * Start subscribes CommandDone to each child's OnFinish and starts the children in list order; the
 * first finish unsubscribes every child, terminates those still started, and finishes the group.
 * Only OnFinish is subscribed, so a child that terminates does not end the group. Terminating the
 * group terminates its started children.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Starts all child actions at once and finishes when the first one finishes, terminating the
/// others that are still running.
/// </summary>
public class ActorActionWaitFirst : ActorAction
{
    protected List<GameAction> cmds = new List<GameAction>();

    public ActorActionWaitFirst(ActorsResolver resolver)
        : base(resolver)
    {
    }

    public void Add(GameAction cmd)
    {
        if ((int)actionState >= (int)ActionState.Started)
            throw new Exception("Adding new actions to sequences once it started is not supported currenly");

        cmds.Add(cmd);
    }

    public override void Start()
    {
        base.Start();

        // With no children the group finishes at once.
        if (cmds.Count == 0)
        {
            Finish();
            return;
        }

        foreach (var cmd in cmds)
        {
            // A child that finishes inside its own Start finishes the group, so the later children
            // are never started.
            if (actionState != ActionState.Started)
                break;
            cmd.OnFinish += CommandDone;
            cmd.Start();
        }
    }

    private void CommandDone(GameAction cmd)
    {
        // Finishes arriving after the group has finished or been terminated are ignored.
        if (actionState != ActionState.Started)
            return;

        foreach (var item in cmds)
        {
            item.OnFinish -= CommandDone;
            if (item != cmd && item.actionState == ActionState.Started)
                item.Terminate();
        }

        Finish();
    }

    public override void Terminate()
    {
        base.Terminate();
        cmds.ForEach(x => { if (x.actionState == ActionState.Started) x.Terminate(); });
    }

    protected override void Release()
    {
        cmds.ForEach(x => x.OnFinish -= CommandDone);
        base.Release();
    }
}
