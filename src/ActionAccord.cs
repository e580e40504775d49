/*
 * Runs a group of GameActions in parallel and finishes once every child has raised OnFinish. Start
 * hooks ActionDone to each child and starts it. ActionDone counts completions and calls Finish
 * when the count reaches the list size. Pause, Resume and Terminate are passed on to all children.
 * Add throws once the group has started.
 */
using System;
using System.Collections.Generic;

public class ActionAccord : GameAction
{
    protected List<GameAction> actions;
    /// <summary>
    /// Completion counter compared against actions.Count; Start does not reset it.
    /// </summary>
    int actionsDone;
    
    public ActionAccord()
    {
        actions = new List<GameAction>();
    }
    
    public ActionAccord(params GameAction[] actions) 
    { 
        this.actions = new List<GameAction>(actions); 
    }
    
    /// <summary>
    /// Keeps the caller's list object rather than copying it, so changes made to that list later
    /// are seen here.
    /// </summary>
    public ActionAccord(List<GameAction> actions)
    {
        this.actions = actions;
    }
    
    public ActionAccord(GameAction action)
    {
        actions = new List<GameAction>{action};
    }
    
    public ActionAccord(GameAction action1, GameAction action2)
    {
        actions = new List<GameAction>{action1, action2};
    }
    
    public ActionAccord(GameAction action1, GameAction action2, GameAction action3)
    {
        actions = new List<GameAction>{action1, action2, action3};
    }
    
    public ActionAccord(GameAction action1, GameAction action2, GameAction action3, GameAction action4)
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
        
        // An empty group finishes at once, and the loop that follows then has nothing to start.
        if (actions.Count == 0)
            Finish();
        
        foreach (GameAction action in actions)
        {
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
        // After Terminate, late finish callbacks are ignored, so they cannot bring the count up to
        // Finish.
        if (actionState == ActionState.Terminated)
            return;
        
        action.OnFinish -= ActionDone;
        
        ++actionsDone;
        
        // Example: with three children, Finish runs on the third call, when actionsDone becomes 3.
        if (actionsDone == actions.Count)
            Finish();
    }
}
