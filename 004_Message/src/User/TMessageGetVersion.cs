using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Used with Android for now, ask for minimal version.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageGetVersion: TMessage
    {
        /// <summary>
        /// Minimal version.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public int MinimalClientVersion;

        /// <summary>
        /// Version answer is cached for 86400 seconds, i.e. 24 hours.
        /// </summary>
        public override bool IsResultCacheable(out double nbSecondsBeforeExpiration)
        {
            // A raised minimal version may take up to a day to reach cached clients.
            nbSecondsBeforeExpiration = 86400d;
            // Always cacheable, whatever the content.
            return true;
        }
    }
}
