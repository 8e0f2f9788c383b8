using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Get user ID from login name, with default value for ID indicating not found.
    /// Used to optain all important users in the system.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageGetUserInfo: TMessage
    {
        /// <summary>
        /// Id of user, set to 0 for search by user login.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public int IdUser;

        /// <summary>
        /// Login name, set to empty string to be used with IdUSer.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public string Login;
    }
}
