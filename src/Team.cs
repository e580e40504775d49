/// <summary>
/// Side an actor fights on.
/// </summary>
public enum Team
{
	HEROES,
	MONSTERS,
	HEROES_FRIENDS
}
