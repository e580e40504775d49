/// <summary>
/// What a PermanentAction does each period (a dot, an area effect); compared and copied as an
/// influence together with its action.
/// </summary>
public interface PermanentActionDelegate : IInfluence
{
    void Do(ActorsResolver resolver);
}
