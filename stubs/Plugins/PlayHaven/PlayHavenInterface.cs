// Stands in for the placement-content SDK: no content is ever shown, so no purchase is ever
// initiated from it and there is never a request to cancel.
public static class PlayHavenInterface
{
    public delegate void PurchaseInitiatedHandler(string productId);

#pragma warning disable 67
    public static event PurchaseInitiatedHandler OnPurchaseInitiated;
#pragma warning restore 67

    public static void CancelCurrentContentRequest()
    {
    }
}
