/// <summary>
/// A weapon held in both hands; its main-hand models move to the two-handed dummies.
/// </summary>
public class TwoHandWeaponItemRef : WeaponItemRef
{
	public TwoHandWeaponItemRef(string id) : base(id)
	{
	}
}
