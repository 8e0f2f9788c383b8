using Common.Avatar;
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Return the credit line for a specific user or the current one.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageGetCredit: TMessage
    {
        /// <summary>
        /// Id of user, set to 0 for current user.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public int IdUser;

        /// <summary>
        /// Do not fill the list of users, pack of objects and title list.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public bool DoNotFill;
    }
}
