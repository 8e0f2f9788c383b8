/*
 * Outlet for requests: atomic AI commands and server commands.
 */
using Common.CommandBase;
using Common.Server;

namespace Common.Unit
{
    public interface ISendAIRequest
    {
        void SendAIRequest(TCommandAtomic commandAtomic);
        void SendCommandServer(TCommandServer command);
    }
}
