/// <summary>
/// Difficulty of a mission's battle, also the index of the battle in the mission; Uncompleted
/// (-1) comes before the first.
/// </summary>
public enum MissionDifficulty
{
    Uncompleted = -1,
    Easy = 0,
    Normal = 1,
    Hard = 2,
    VeryHard = 3
}
