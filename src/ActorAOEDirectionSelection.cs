/// <summary>
/// How the direction of an area effect is chosen.
/// </summary>
public enum ActorAOEDirectionSelection
{
	UNDEF,
	FORWARD_CASTER,
	DIRECTION_AT_SELF,
	CENTER_TARGET
}
