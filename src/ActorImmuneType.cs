/// <summary>
/// Immunities a class reference may list in its data.
/// </summary>
public enum ActorImmuneType
{
	STUN,
	FEAR,
	TURN_TO_EVIL,
	KNOCKBACK,
	TAUNT,
	REVIVE,
	SLEEP
}
