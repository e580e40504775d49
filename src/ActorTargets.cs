/// <summary>
/// Which side an actor's attacks and heals are aimed at, seen from its own team.
/// </summary>
public enum ActorTargets
{
	ENEMIES,
	ALLIENS
}
