/*
 * Callback handed each received TMessage; ISendDataAsync takes it as the target of a send.
 */
using Common.Protocol;

namespace Common.World
{
    public interface IOnMessageReceived
    {
        void OnMessageReceived(TMessage message);
    }
}
