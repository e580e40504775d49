/// <summary>
/// A GameAction that runs for as long as its context does: a context starts its processes and
/// terminates them on shutdown; a process does not finish by itself.
/// </summary>
public class GameProcess : GameAction
{
}
