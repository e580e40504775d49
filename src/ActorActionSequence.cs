using System;
using System.Collections.Generic;

/// <summary>
/// Runs the child actions one after another; finishes after the last one and terminates as soon as
/// one of them terminates. cmdPtr points at the action that is running.
/// </summary>
public class ActorActionSequence : ActorAction
{
    protected List<GameAction> cmds = new List<GameAction>();
    protected int cmdPtr = 0;

    public ActorActionSequence(ActorsResolver resolver)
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

        if (cmds.Count == 0)
        {
            Finish();
            return;
        }

        StartCommand(cmds[0]);
    }

    private void StartCommand(GameAction cmd)
    {
        cmd.OnFinish += CommandDone;
        cmd.OnTerminate += CommandTerminated;
        cmd.Start();
    }

    private void CommandDone(GameAction cmd)
    {
        cmd.OnFinish -= CommandDone;
        cmd.OnTerminate -= CommandTerminated;

        if (actionState != ActionState.Started)
            return;

        ++cmdPtr;
        if (cmdPtr == cmds.Count)
            Finish();
        else
            StartCommand(cmds[cmdPtr]);
    }

    private void CommandTerminated(GameAction cmd)
    {
        cmd.OnFinish -= CommandDone;
        cmd.OnTerminate -= CommandTerminated;

        Terminate();
    }

    public override void Terminate()
    {
        base.Terminate();
        // Only the running child can still be started; the ones before it have finished.
        if (cmdPtr < cmds.Count && cmds[cmdPtr].actionState == ActionState.Started)
            cmds[cmdPtr].Terminate();
    }

    protected override void Release()
    {
        cmds.ForEach(x => { x.OnFinish -= CommandDone; x.OnTerminate -= CommandTerminated; });
        base.Release();
    }
}
