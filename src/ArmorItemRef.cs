/// <summary>
/// A piece of armor; its main property adds to the wearer's defence.
/// </summary>
public class ArmorItemRef : ItemRef
{
	public ArmorItemRef(string id) : base(id)
	{
	}
}
