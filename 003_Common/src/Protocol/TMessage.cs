/*
 * Base message type whose virtual hooks default to not cacheable, always logged and never
 * mergeable; subclasses override them to allow result caching, log suppression or merging.
 */
namespace Common.Protocol
{
    public class TMessage : TSuper
    {               
        public virtual bool IsResultCacheable(out double nbSecondsBeforeExpiration)
        {
            nbSecondsBeforeExpiration = 0.0;
            return false;
        }

        public virtual bool DoNotLog { get { return false; } }

        public virtual bool CanBeMergedWith(TMessage message, out TMessage mergedMessage)
        {
            mergedMessage = null;
            return false;
        }
    }
}
