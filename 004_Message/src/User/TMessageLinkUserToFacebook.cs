using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Change link between user and facebook ID, used only by WebApp (HTML 5) to
    /// protect Facebook ID access.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageLinkUserToFacebook: TMessage
    {
        /// <summary>
        /// Set to null to remove facebook login credential (ID).
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true, IsNullAuthorized=true)]
        public string IdFacebookOrNull;
    }
}
