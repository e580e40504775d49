/// <summary>
/// An action that, when terminated before it has ended (e.g. its sequence is skipped), still
/// brings what it does to its end state through Complete.
/// </summary>
public abstract class Action_CompleteOnTerminate : GameAction
{
    public override void Terminate()
    {
        if (actionState < ActionState.Finished)
            Complete();

        base.Terminate();
    }

    /// <summary>
    /// Puts what the action does into its end state at once.
    /// </summary>
    protected abstract void Complete();
}
