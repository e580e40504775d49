/// <summary>
/// Screen an achievement belongs to: the global map or the UI screens.
/// </summary>
public enum AchievementContext
{
	MAP,
	UI,
}
