/*
 * Delivers a protocol message to the world through OnMessageReceived. When the world is preparing
 * its action log, a fresh command carrying the same Message is recorded first, so the log entry
 * precedes delivery.
 */
using Common.CommandBase;
using Common.ODX;
using Common.Protocol;
using Common.World;

namespace Common.CommandProtocol
{
    public class TCommandBroadcastMessage : TCommandAtomic
    {
        [ODX]
        public TMessage Message;

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            if (contextGetter.World.PrepareLog)
            {
                TCommandBroadcastMessage action = new TCommandBroadcastMessage();
                action.Message = this.Message;      // no deep-copy, not needed
                contextGetter.World.ActionLog.AddCommand(action);
            }

            contextGetter.World.OnMessageReceived(Message);
        }
    }
}
