/// <summary>
/// What a dungeon is started with: the battle to fight and, for a battle entered from the map,
/// how the transition to it goes.
/// </summary>
public class DungeonInput : ContextStartUpProfile
{
	public BattleInfo battle;
	public BattleTransitionInfo battleTransitionInfo;
}
