/*
 * ActionWait<T> is an ActorAction started with a parameter, which it stores for subclasses. Its
 * parameterless Start is empty, so only Start(T) starts it. ActionWaitSequence runs its commands
 * one after another with the same parameter, starting each one when the previous fires OnFinish.
 * ActionWaitDelay finishes after a set number of seconds counted on update ticks.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionWait<T> : ActorAction
{

    public object parent { get; set; }

    protected T _param;
    public ActionWait(ActorsResolver resolver): base(resolver)
    {
    }

    public virtual void Start(T param)
    {
        _param = param;
        // base.Start() calls ActorAction's own Start directly, skipping the empty override below.
        base.Start();
    }

    /// <summary>
    /// Calling Start without a parameter does nothing.
    /// </summary>
    public override void Start()
    {
    }
}

public class ActionWaitSequence<T> : ActionWait<T>
{
    List<ActionWait<T>> cmds;
    /// <summary>
    /// Index of the command currently running.
    /// </summary>
    int cmdPtr;
    public ActionWaitSequence(ActorsResolver resolver, List<ActionWait<T>> cmds)
        : base(resolver)
    {
        this.cmds = cmds;
    }

    public override void Start(T param)
    {
        base.Start(param);
        // An empty list finishes at once.
        if (cmds.Count == 0)
        {
            Finish();
            return;
        }
        cmds[0].OnFinish += NextCommand;
        cmds[0].Start(_param);
    }

    public override void Terminate()
    {
        // Only children that are still running are terminated.
        foreach (ActionWait<T> cmd in cmds)
        {
            if (cmd.actionState == ActionState.Started)
            {
                cmd.Terminate();
            }
        }
        base.Terminate();
    }

    void NextCommand(GameAction prev)
    {
        // Unsubscribing keeps each command from advancing the sequence more than once.
        prev.OnFinish -= NextCommand;
        // Example: with 3 commands, the finish of cmds[2] makes cmdPtr 3 and the sequence
        // finishes.
        ++cmdPtr;
        if (cmdPtr == cmds.Count)
        {
            Finish();
        }
        else
        {
            cmds[cmdPtr].OnFinish += NextCommand;
            cmds[cmdPtr].Start(_param);
        }
    }

}

public class ActionWaitDelay<T>: ActionWait<T>
{
    protected float timeRest;
    protected float time;
    public ActionWaitDelay(ActorsResolver resolver, float timeSec)
        : base(resolver)
    {
        time = timeSec;
    }

    public override void Start(T param)
    {
        base.Start(param);
        timeRest = time;
        // A zero or negative time finishes inside Start without hooking the update event.
        if (timeRest <= 0f)
        {
            Finish();
        }
        else
        {
            _resolver.events.OnUpdate += OnUpdate;
        }
    }

    void OnUpdate()
    {
        // Example: time 1.0 with 0.4 s frames reaches -0.2 and finishes on the third frame.
        timeRest -= Time.deltaTime;
        if (timeRest <= 0)
        {
            _resolver.events.OnUpdate -= OnUpdate;
            Finish();
        }
    }

    public override void Terminate()
    {
        // Removing a handler that was never added to an event does nothing, so this is harmless
        // after a zero-time start.
        _resolver.events.OnUpdate -= OnUpdate;
        base.Terminate();
    }

}
