using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Optain facebook identifier for a user id, normally cached and not used by Web for security reason.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageGetUserIdFacebook: TMessage
    {
        /// <summary>
        /// Mandatory; the user whose Facebook identifier is looked up.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public int IdUser;

        /// <summary>
        /// Returned data; left empty in the request.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public string IdFacebook;

        /// <summary>
        /// The answer may be cached since the identifier is stable.
        /// </summary>
        public override bool IsResultCacheable(out double nbSecondsBeforeExpiration)
        {
            // Facebook ID will not change.
            nbSecondsBeforeExpiration = 3600d;
            // Always cacheable; entries expire after 3600 seconds, i.e. one hour.
            return true;
        }
    }
}
