// Stands in for a store product of the billing plugin. Products are only those the game hands in
// from its own store configuration; no store gives them a localized price, so the currency symbol
// is empty and the price 0 (the game then falls back to its configured default price).
public class CInAppPurchaseProduct
{
    readonly string _productId;

    public CInAppPurchaseProduct(string productId)
    {
        _productId = productId;
    }

    public string GetProductIdentifier()
    {
        return _productId;
    }

    public string GetCurrencySymbol()
    {
        return string.Empty;
    }

    public decimal GetPrice()
    {
        return 0m;
    }
}
