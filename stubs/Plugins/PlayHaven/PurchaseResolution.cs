// Stands in for the placement-content SDK's purchase outcomes.
namespace PlayHaven
{
    public enum PurchaseResolution
    {
        Buy,
        Cancel,
        Error
    }
}
