/// <summary>
/// Kind of a game-center achievement, read by name from the achievement reference table.
/// </summary>
public enum AchievementType
{
}
