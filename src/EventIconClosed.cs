/// <summary>
/// Frames of the map's event button besides the event types' own: CLOSED follows them.
/// </summary>
public enum EventIconClosed
{
    CLOSED = (int)GameEventType.DUNGEON_KEEPER + 1,
}
