/// <summary>
/// How two actors stand to each other; NONE when either is missing.
/// </summary>
public enum ActorAlignment
{
	NONE,
	FRIEND,
	ENEMY
}
