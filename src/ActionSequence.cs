/*
 * Runs GameActions one after another and finishes after the last one. NextAction is hooked to one
 * child's OnFinish at a time. It unhooks that child, advances curActionPtr, and then either starts
 * the next child or calls Finish. Pause, Resume and Terminate affect only the children from
 * curActionPtr to the end of the list. Add throws once the sequence has started.
 */
using System;
using System.Collections.Generic;

public class ActionSequence : GameAction
{
    protected List<GameAction>  actions;
    /// <summary>
    /// Index of the running child, equal to actions.Count once all have finished. The private
    /// setter means only NextAction advances it.
    /// </summary>
    protected int               curActionPtr { get; private set; }
    
    public ActionSequence()
    {
        actions = new List<GameAction>();
    }
    
    public ActionSequence(params GameAction[] actions) { this.actions = new List<GameAction>(actions); }
    public ActionSequence(List<GameAction> actions)
    {
        this.actions = actions;
    }
    
    public ActionSequence(GameAction action)
    {
        actions = new List<GameAction>{action};
    }
    
    public ActionSequence(GameAction action1, GameAction action2)
    {
        actions = new List<GameAction>{action1, action2};
    }
    
    public ActionSequence(GameAction action1, GameAction action2, GameAction action3)
    {
        actions = new List<GameAction>{action1, action2, action3};
    }
    
    public ActionSequence(GameAction action1, GameAction action2, GameAction action3, GameAction action4)
    {
        actions = new List<GameAction>{action1, action2, action3, action4};
    }
    
    public void Add(GameAction action)
    {
        if (actionState >= ActionState.Started)
            throw new Exception("Adding new actions to sequences once it started is not supported currenly");
        
        actions.Add(action);
    }
    
    /// <summary>
    /// Appends every element of newActions in order, under the same started-state check as the
    /// single Add.
    /// </summary>
    public void Add(List<GameAction> newActions)
    {
        if (actionState >= ActionState.Started)
            throw new Exception("Adding new actions to sequences once it started is not supported currenly");

        newActions.ForEach(a =>
                           {
                               actions.Add(a);
                           });
    }
    
    public override void Start()
    {
        base.Start();

        // An empty sequence finishes and returns at once, so actions[0] is never read.
        if (actions.Count == 0)
        {
            Finish();
            return;
        }
        
        actions[0].OnFinish += NextAction;
        actions[0].Start();
    }
    
    public override void Terminate()
    {
        // Children before curActionPtr have already finished. Only the running child and those
        // after it are unhooked and terminated.
        for (int i = curActionPtr; i < actions.Count; ++i)
        {
            actions[i].OnFinish -= NextAction;
            actions[i].Terminate();
        }

        base.Terminate();
    }
    
    public override void Pause()
    {
        for (int i = curActionPtr; i < actions.Count; ++i)
            actions[i].Pause();
    }
    
    public override void Resume()
    {
        for (int i = curActionPtr; i < actions.Count; ++i)
            actions[i].Resume();
    }
    
    void NextAction( GameAction prev )
    {
        // The child is unhooked before the state check, so a finished child never calls back into
        // this sequence again, even after Terminate.
        prev.OnFinish  -= NextAction;

        if (actionState == ActionState.Terminated)
            return;
        
        ++curActionPtr;
        
        // Example: with two children, the first finish moves the pointer to 1 and starts
        // actions[1]. The second moves it to 2, which equals Count, so the sequence finishes.
        if (curActionPtr == actions.Count)
        {
            Finish();
        }
        else
        {
            actions[curActionPtr].OnFinish += NextAction;
            actions[curActionPtr].Start();
        }
    }
}
