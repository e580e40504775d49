/// <summary>
/// How an attack changes the attacker's target, from the attack's data.
/// </summary>
public class ActorChangeTargetProfile
{
    public enum Type
    {
        UNDEF,
        RANDOM,
        RANDOM_OLDEST,
        FURTHEST
    }

    public Type type = Type.UNDEF;
    /// <summary>
    /// Keeps the target chosen for the ability attack after the attack.
    /// </summary>
    public bool lock_;
    /// <summary>
    /// Clears the attacker's aggro list before choosing the new target.
    /// </summary>
    public bool resetAggroList;
    /// <summary>
    /// Clears the attacker's aggro list after the attack.
    /// </summary>
    public bool resetAggroListThen;
}
