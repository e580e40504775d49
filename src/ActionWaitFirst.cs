/*
 * Starts a group of GameActions together and finishes as soon as the first of them finishes. Start
 * resets actionsDone, then hooks ActionDone to each child and starts it. The loop stops early if a
 * child has already finished. ActionDone unhooks every child, terminates each one still in the
 * Started state except the one that finished, and calls Finish. Pause, Resume and Terminate are
 * passed on to all children.
 */
using System;
using System.Collections.Generic;

public class ActionWaitFirst : GameAction
{
    protected List<GameAction> actions;
    /// <summary>
    /// Count of finishes seen. Start checks it so that it stops starting children once one has
    /// finished.
    /// </summary>
    int actionsDone;
    
    public ActionWaitFirst()
    {
        actions = new List<GameAction>();
    }
    
    public ActionWaitFirst(GameAction[] actions) 
    { 
        this.actions = new List<GameAction>(actions); 
    }
    
    public ActionWaitFirst(List<GameAction> actions)
    {
        this.actions = actions;
    }
    
    public ActionWaitFirst(GameAction action)
    {
        actions = new List<GameAction>{action};
    }
    
    public ActionWaitFirst(GameAction action1, GameAction action2)
    {
        actions = new List<GameAction>{action1, action2};
    }
    
    public ActionWaitFirst(GameAction action1, GameAction action2, GameAction action3)
    {
        actions = new List<GameAction>{action1, action2, action3};
    }
    
    public ActionWaitFirst(GameAction action1, GameAction action2, GameAction action3, GameAction action4)
    {
        actions = new List<GameAction>{action1, action2, action3, action4};
    }
    
    public void Add(GameAction action)
    {
        if (actionState >= ActionState.Started)
            throw new Exception("Adding new actions to sequences once it started is not supported currenly");
        
        actions.Add(action);
    }
    
    public override void Start()
    {
        base.Start();
        actionsDone = 0;

        if (actions.Count == 0)
            Finish();
        
        foreach (GameAction action in actions)
        {
            // A child that finishes synchronously inside its own Start triggers ActionDone, which
            // raises this counter. The rest of the list is then never started.
            if (actionsDone > 0)
                break;
            action.OnFinish += ActionDone;
            action.Start();
        }
    }

    public override void Terminate()
    {
        foreach (GameAction action in actions)
            action.Terminate();
        
        base.Terminate();
    }
    
    public override void Pause()
    {
        foreach (GameAction action in actions)
            action.Pause();
    }
    
    public override void Resume()
    {
        foreach (GameAction action in actions)
            action.Resume();
    }
    
    void ActionDone(GameAction action)
    {
        if (actionState == ActionState.Terminated)
            return;
        actionsDone++;

        foreach( var item in actions )
        {
            item.OnFinish -= ActionDone;
            // Only children still in the Started state are terminated, and the one that just
            // finished is skipped.
            if (item != action && item.actionState == ActionState.Started)
                item.Terminate();
        }

        Finish();
    }
}
