/// <summary>
/// The health bars over the actors: their kinds, by prefab, and how a bar may be forced shown or
/// hidden.
/// </summary>
public static class HealthBar
{
	/// <summary>
	/// Kind of bar; the data and the code name the same two kinds in both spellings.
	/// </summary>
	public enum Type
	{
		HERO,
		MONSTER,
		Hero = HERO,
		Monster = MONSTER
	}

	public enum ForcingMode
	{
		DONT_FORCE,
		FORCE_SHOW,
		FORCE_HIDE
	}

	/// <summary>
	/// Name of the bar's prefab under the dungeon path: "HealthBarHero" or "HealthBarMonster".
	/// </summary>
	public static string PrefabNameByType(Type type)
	{
		return type == Type.HERO ? "HealthBarHero" : "HealthBarMonster";
	}
}
