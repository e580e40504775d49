/// <summary>
/// What a local notification is about.
/// </summary>
public enum LocalNotificationType
{
    HERO,
    MISSION,
    MINE_GRAB,
    MINE_OVERTAKE,
    EVENT,
    DAILY_BONUS
}
