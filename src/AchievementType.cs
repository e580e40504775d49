/// <summary>
/// Kind of a game-center achievement, read by name from the achievement reference table: what the
/// game reports toward it (SocialHandler.Report*).
/// </summary>
public enum AchievementType
{
	TUTORIAL_FINISHED,
	BUY_HERO,
	HERO_LEVEL,
	UPGRADE_ITEM,
	KILLED_BOSS,
	COMPLETE_MISSION,
	MAX_UPGRADE_PASSIVE,
	MAX_UPGRADE_ACTIVE,
	WIN_BATTLES,
	KILLED_MONSTERS,
	COLLECT_MONEY,
	WIN_IN_ROW,
	COLLECT_ALL_BAGS,
	BRUTE_FORCE,
	PURCHASE_ITEMS,
}
