/// <summary>
/// A ranged weapon: its wearer fires projectileFx at projectileVelocity.
/// </summary>
public class ProjectileItemRef : WeaponItemRef
{
	public float projectileVelocity;
	public string projectileFx;

	public ProjectileItemRef(string id) : base(id)
	{
	}
}
