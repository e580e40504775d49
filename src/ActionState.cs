/// <summary>
/// Life cycle of a GameAction, in order: it is created (Nothing), runs (Started), passes through
/// Finished while its finish handlers run and then stays Released; a terminated action stays
/// Terminated. Every state above Finished counts as done.
/// </summary>
public enum ActionState
{
    Nothing,
    Started,
    Finished,
    Released,
    Terminated
}
