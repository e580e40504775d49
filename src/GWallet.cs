/// <summary>
/// The wallet service the gems (hard currency) are kept in.
/// </summary>
public static class GWallet
{
	/// <summary>
	/// Hands a subscription's orders (JSON) to the wallet for the given user.
	/// </summary>
	public static void Subscribe(string json, string userId)
	{
		throw new System.NotImplementedException();
	}
}
