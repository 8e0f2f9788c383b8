// Stands in for the Android in-app billing plugin's purchase record: nothing is ever purchased here.
/// <summary>A purchase as the billing plugin reports it; only a test's own code makes one.</summary>
public class PurchaseInfo
{
    public string orderId;
    public string productId;
    public string purchaseState;
}
