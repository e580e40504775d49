/// <summary>
/// Priorities of the constant highlights set on an actor's model; the boss stages use BOSS_WAVE.
/// </summary>
public enum Highlight
{
	BOSS_WAVE = 2
}
