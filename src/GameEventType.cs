/// <summary>
/// Kind of a live event; picks the event's specific logic and dialogs.
/// </summary>
public enum GameEventType
{
	HEADHUNTER,
	DUNGEON_KEEPER,
}
