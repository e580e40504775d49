/// <summary>
/// Outcome of a dungeon battle. Win is worth 100 as the percent of the battle completed, which is
/// how the win/lose dialog tells a victory.
/// </summary>
public enum BattleResult
{
    Lose = 0,
    Win = 100
}
