/// <summary>
/// Holds the values of one progress level: its number, XP totals and deltas, prices, skill points,
/// reward with currency, and a time in seconds.
/// </summary>
public class ProgressLevelRef : ReferenceItem
{
	public int number;
	public float xp;
	public float deltaXp;
	public int softPrice;
	public int skillPoints;
	public int reward;
	public string currency;
	public int timeSec;
	public ProgressLevelRef(string id) : base(id)
	{
	}
}
