/// <summary>
/// Runs one wrapped GameAction, registering it through AddChild, and calls Finish when that action
/// raises OnFinish.
/// </summary>
class ActionWrap : GameAction
{
    private GameAction wrappedAction;

    public ActionWrap(GameAction wrappedAction) 
    {
        this.wrappedAction = wrappedAction;    
    }

    public override void Start ()
    {
        AddChild(wrappedAction);
        wrappedAction.OnFinish += (e) => Finish();
        wrappedAction.Start();
    }
} 
