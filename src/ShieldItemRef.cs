/// <summary>
/// A shield: armor that also adds its block rate.
/// </summary>
public class ShieldItemRef : ArmorItemRef
{
	public float blockRate;

	public ShieldItemRef(string id) : base(id)
	{
	}
}
