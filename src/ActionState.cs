/// <summary>
/// Life cycle of a GameAction, in order: it is created (Nothing), runs (Started), passes through
/// Finished while its finish handlers run and then stays Released; a terminated action stays
/// Terminated. Finished and every state after it count as done.
/// </summary>
public enum ActionState
{
    Nothing,
    Started,
    Finished,
    Released,
    Terminated
}
