/// <summary>
/// A currency that shortens hero training.
/// </summary>
public class SpeedUpCurrencyRef : BaseCurrencyRef
{
	public SpeedUpCurrencyRef(string id) : base(id)
	{
	}
}
