/*
 * Sends a message asynchronously together with an IOnMessageReceived callback target.
 */
using Common.World;

namespace Common.Protocol
{
    public interface ISendDataAsync
    {
        void SendDataAsync(IOnMessageReceived onMessageReceived, TMessage message);
    }
}
