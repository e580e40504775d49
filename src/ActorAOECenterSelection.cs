/// <summary>
/// How the centre of an area effect is chosen.
/// </summary>
public enum ActorAOECenterSelection
{
	UNDEF,
	FOR_CASTER,
	ATTACK_TARGET,
	RANDOM_TARGET,
	SELF_POSITION,
	SELF_POSITION_STICKY,
	TARGET_POSITION,
	SCREEN_CENTER,
	RANDOM,
	ORDERED_POSITION,
	POSITION_BY_NUMBER
}
