// Stands in for the Android in-app billing plugin's purchase record: nothing is ever purchased here.
using Common.Protocol;
using Common.World;

/// <summary>
/// A purchase as the billing plugin reports it; only a test's own code makes one. The game sends
/// the purchase to its server with the record as the reply's receiver, which has nothing to do
/// with the reply.
/// </summary>
public class PurchaseInfo : IOnMessageReceived
{
    public string orderId;
    public string productId;
    public string purchaseState;

    public void OnMessageReceived(TMessage message)
    {
    }
}
