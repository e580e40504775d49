// Stands in for the billing plugin's product list and purchase transaction. There is no store on
// this machine: every purchase the game starts answers FAILED (state and PurchaseFailed event).
// Only a test's own call to CompletePurchaseForTest makes a purchase paid.
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Plugins.AInAppPurchase;
using Zenmetor.Plugins.AZenmetor;
using Billing = Zenmetor.Plugins.AInAppPurchase.AInAppPurchase;

public class ICInAppPurchase
{
    public enum TRANSACTION_STATE
    {
        NONE,
        ACTIVE,
        SUCCESS,
        FAILED,
        CANCELLED
    }

    static ICInAppPurchase _instance;

    CInAppPurchaseProduct[] _products;
    TRANSACTION_STATE _state = TRANSACTION_STATE.NONE;
    readonly List<Receipt> _retrievalQueue = new List<Receipt>();
    int _orders;

    /// <summary>True once the game has handed in its products; the game clears it to ask for a refresh.</summary>
    public bool isProductListInitialized;

    public static ICInAppPurchase GetInstance()
    {
        return _instance ?? (_instance = new ICInAppPurchase());
    }

    /// <summary>
    /// Hands in the game's product ids (from its own store configuration); they become the
    /// available products.
    /// </summary>
    public void RequestProductData(IEnumerable<string> productIds)
    {
        _products = productIds.Where(id => !string.IsNullOrEmpty(id)).Distinct()
            .Select(id => new CInAppPurchaseProduct(id)).ToArray();
        isProductListInitialized = true;
    }

    /// <summary>The handed-in products, null before the game has handed any in.</summary>
    public CInAppPurchaseProduct[] GetAvailableProducts()
    {
        return _products == null ? null : (CInAppPurchaseProduct[])_products.Clone();
    }

    public TRANSACTION_STATE GetPurchaseTransactionStatus()
    {
        return _state;
    }

    /// <summary>Paid purchases whose receipts have not been confirmed yet.</summary>
    public int GetRetrievalQueueCount()
    {
        return _retrievalQueue.Count;
    }

    /// <summary>Starts a purchase; with no store here it fails at once.</summary>
    public void PurchaseProduct(string productId)
    {
        PluginLog.Log("Billing", "purchase of " + productId + " failed: no store on this machine");
        _state = TRANSACTION_STATE.FAILED;
        Billing.Raise(Billing.Event.Failed, new Receipt(productId, ItemType.UNMANAGED, string.Empty), false);
    }

    /// <summary>
    /// TEST ONLY (nothing in the game or the Player calls it): completes one paid purchase of a
    /// handed-in product. The receipt waits in the retrieval queue and is reported through
    /// PurchasePending until the game confirms it.
    /// </summary>
    public static void CompletePurchaseForTest(string productId, ItemType type = ItemType.UNMANAGED)
    {
        ICInAppPurchase billing = GetInstance();
        if (billing._products == null || !billing._products.Any(p => p.GetProductIdentifier() == productId))
            throw new ArgumentException("not a handed-in product: " + productId, nameof(productId));

        billing._orders++;
        string data = Newtonsoft.Json.JsonConvert.SerializeObject(new
        {
            orderId = "test-" + billing._orders,
            productId,
            purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
        });
        Receipt receipt = new Receipt(productId, type, data);
        billing._retrievalQueue.Add(receipt);
        billing._state = TRANSACTION_STATE.SUCCESS;
        Billing.Raise(Billing.Event.Pending, receipt, false);
    }

    internal void Confirmed(Receipt receipt)
    {
        if (_retrievalQueue.Remove(receipt))
            Billing.Raise(Billing.Event.Confirmed, receipt, false);
    }
}
