/*
 * Small GameAction adapters around delegates. ActionCall invokes its delegate once in Start and
 * finishes immediately. ActionCallUpdate invokes its delegate in Start and on every
 * UnityApplication update. ActionConditional checks a predicate in Start and runs the chosen
 * branch as a child, finishing when that child finishes. ActionTrigger checks a predicate each
 * update and finishes the first time it returns true. The update-driven actions unhook from
 * OnUpdate in Release.
 */
using UnityEngine;

public class ActionCall : GameAction
{
    System.Action toCall;

    public ActionCall( System.Action toCall )
    {
        this.toCall = toCall;
    }

    public override void Start()
    {
        base.Start();

        LangUtils.InvokeEvent(toCall);

        Finish();
    }
}
public class ActionCallUpdate : GameAction
{
    System.Action toCall;

    public ActionCallUpdate( System.Action toCall )
    {
        this.toCall = toCall;
    }

    void Handle_Update()
    {
        LangUtils.InvokeEvent( toCall );
    }

    public override void Start()
    {
        // Hooked before the first direct call. This class never calls Finish itself, so the
        // repeated calls stop only when something else ends the action.
        UnityApplication.Instance().OnUpdate += Handle_Update;
        base.Start();

        LangUtils.InvokeEvent( toCall );
    }

    protected override void Release()
    {
        UnityApplication.Instance().OnUpdate -= Handle_Update;
        base.Release();
    }
}
class ActionConditional : GameAction
{
    System.Func<bool> predicate;
    GameAction trueAction;
    GameAction falseAction;

    public ActionConditional(System.Func<bool> predicate, GameAction trueAction, GameAction falseAction)
    {
        this.predicate = predicate;
        this.trueAction = trueAction;
        this.falseAction = falseAction;
    }

    public ActionConditional(System.Func<bool> predicate, GameAction trueAction)
    {
        this.predicate = predicate;
        this.trueAction = trueAction;
    }

    public override void Start()
    {
        base.Start();

        GameAction action;
        
        if (predicate())
        {
            action = trueAction;
        }
        else
        {
            // With the two-argument constructor falseAction stays null, so a false predicate takes
            // the null branch and finishes at once.
            action = falseAction;
        }
        
        if (action != null)
        {
            action.OnFinish += (e) => Finish();
            AddChild(action);
            action.Start();
        }
        else
        {
            Finish();
        }
    }
}
public class ActionTrigger : GameAction
{
    System.Func<bool> predicate;

    public ActionTrigger( System.Func<bool> predicate )
    {
        this.predicate = predicate;
    }

    void Handle_Update()
    {
        if (predicate())
        {
            Finish();
        }
    }

    public override void Start()
    {
        base.Start();
        UnityApplication.Instance().OnUpdate += Handle_Update;
        // Checks once right away, so a predicate that is already true finishes during Start
        // without waiting a frame.
        Handle_Update();
    }

    protected override void Release()
    {
        UnityApplication.Instance().OnUpdate -= Handle_Update;
        base.Release();
    }
}
