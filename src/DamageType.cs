/// <summary>
/// Kind of damage a hit deals; MAGIC is checked against magic defence, the others against defence.
/// </summary>
public enum DamageType
{
	UNDEF,
	PHYSICAL,
	MAGIC,
	ARMOR
}
