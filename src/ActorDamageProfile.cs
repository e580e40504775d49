/// <summary>
/// Profile for how much damage receive the character
/// </summary>
public class ActorDamageProfile
{
    /// <summary>
    /// Plain damage amount paired with its damage type.
    /// </summary>
    public int damage;
    public DamageType damageType;
}
