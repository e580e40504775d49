/// <summary>
/// The wallet calls under their older name: they go to the game wallet (GWalletHelper) as they
/// are.
/// </summary>
public static class CaldaTecHelper
{
    public static void AddCurrency(int amount, string type, string description)
    {
        GWalletHelper.AddCurrency(amount, type, description);
    }

    public static void SubtractCurrency(int amount, string type, string description)
    {
        GWalletHelper.SubtractCurrency(amount, type, description);
    }

    public static void SubtractSoftCurrency(int amount, string type, string description)
    {
        GWalletHelper.SubtractSoftCurrency(amount, type, description);
    }
}
