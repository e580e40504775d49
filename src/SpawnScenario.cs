/// <summary>
/// How a monster enters a room. The data names INSTANT or, by default, FALL_DOWN_FROM_SKY; the
/// spawn resolver calls the same two Instant and Normal.
/// </summary>
public enum SpawnScenario
{
	FALL_DOWN_FROM_SKY,
	INSTANT,
	Normal = FALL_DOWN_FROM_SKY,
	Instant = INSTANT
}
