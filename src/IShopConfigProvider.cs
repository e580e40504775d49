/// <summary>
/// Gives the screens the loaded store.
/// </summary>
public interface IShopConfigProvider
{
	ShopConfig shopConfig { get; }
}
