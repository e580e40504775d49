/// <summary>
/// Marks an influence that is spent in whole action points rather than over time.
/// </summary>
public interface IInfluenceDiscret
{
}
