// Stands in for the billing plugin's receipt events (pending, confirmed, failed, cancelled) and
// receipts. No store account exists on this machine.
using System;

namespace Zenmetor.Plugins.AInAppPurchase
{
    [Flags]
    public enum ItemType
    {
        UNMANAGED = 1,
        SUBSCRIPTION = 2
    }

    public class Receipt
    {
        internal Receipt(string sku, ItemType type, string data)
        {
            SKU = sku;
            Type = type;
            Data = data;
        }

        public string SKU { get; }
        public ItemType Type { get; }
        /// <summary>The order as JSON.</summary>
        public string Data { get; }

        /// <summary>Tells the store the purchase was delivered; it leaves the retrieval queue.</summary>
        public void Confirm()
        {
            ICInAppPurchase.GetInstance().Confirmed(this);
        }
    }

    public class ReceiptReceivedEventArgs : EventArgs
    {
        internal ReceiptReceivedEventArgs(Receipt receipt, bool isQueried)
        {
            Receipt = receipt;
            IsQueried = isQueried;
        }

        public Receipt Receipt { get; }
        /// <summary>True for a receipt found by querying owned items, false for a purchase made now.</summary>
        public bool IsQueried { get; }
    }

    public static class AInAppPurchase
    {
        internal enum Event { Pending, Confirmed, Failed, Cancelled }

        public static event EventHandler<ReceiptReceivedEventArgs> PurchasePending;
        public static event EventHandler<ReceiptReceivedEventArgs> PurchaseConfirmed;
        public static event EventHandler<ReceiptReceivedEventArgs> PurchaseFailed;
        public static event EventHandler<ReceiptReceivedEventArgs> PurchaseCancelled;

        /// <summary>The store account's user id; there is none here.</summary>
        public static string UserID
        {
            get { return string.Empty; }
        }

        internal static void Raise(Event kind, Receipt receipt, bool isQueried)
        {
            EventHandler<ReceiptReceivedEventArgs> handler =
                kind == Event.Pending ? PurchasePending :
                kind == Event.Confirmed ? PurchaseConfirmed :
                kind == Event.Failed ? PurchaseFailed : PurchaseCancelled;
            handler?.Invoke(null, new ReceiptReceivedEventArgs(receipt, isQueried));
        }
    }
}
