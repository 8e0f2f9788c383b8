/*
 * Handlers take a TMsgStructUserAuth plus a message of subtype T and return a TMessage.
 */
using Common.Protocol;
using Common.Server;

namespace Message.Base
{
    public interface IMessageHandler<T> where T : TMessage
    {
        /// <summary>
        /// The result is typed as base TMessage, so it need not be T.
        /// </summary>
        TMessage HandleMessage(TMsgStructUserAuth msgStructUserAuth, T inputMessage);
    }
}
