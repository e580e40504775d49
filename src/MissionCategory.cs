/// <summary>
/// Kind of a mission as its reference data gives it.
/// </summary>
public enum MissionCategory
{
    NORMAL,
    STORY,
    CITY,
    MINE,
    DAILY,
    RANDOM,
    HHEVENT
}
