/// <summary>
/// Holds one speed-up option: the seconds it skips and its price in a given currency.
/// </summary>
public class SpeedupRef : ReferenceItem
{
	public int seconds;
	public int price;
	public string currency;
	public SpeedupRef(string id) : base(id)
	{
	}
}
