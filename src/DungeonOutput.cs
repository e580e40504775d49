/// <summary>
/// What the dungeon context hands back to the map: the battle fought and how it ended.
/// </summary>
public class DungeonOutput
{
    public BattleInfo battleVisited;
    public BattleResult battleResult;
    public bool goToEventUI;
}
