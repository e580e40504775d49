/// <summary>
/// A weapon; dispersion is the spread of its damage in percent.
/// </summary>
public class WeaponItemRef : ItemRef
{
	public float dispersion;

	public WeaponItemRef(string id) : base(id)
	{
	}
}
