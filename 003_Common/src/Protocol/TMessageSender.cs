/*
 * Abstract message sender whose constructor stores the new instance in a static field, so
 * GetSingleton returns the most recently constructed sender, or null before any exists.
 */
using Common.World;

namespace Common.Protocol
{
    public abstract class TMessageSender : TSuper, IOnMessageReceived
    {
        private static TMessageSender m_This;

        public abstract void FireMessageAsync(TMessage message);

        public static TMessageSender GetSingleton() { return m_This; }
        public abstract void OnMessageReceived(TMessage message);

        protected TMessageSender()
        {
            m_This = this;
        }        
    }
}
