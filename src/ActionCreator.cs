/// <summary>
/// Makes a fresh action each time it is asked, e.g. for ActionLoop to run again and again.
/// </summary>
public interface ActionCreator
{
    GameAction CreateAction();
}
