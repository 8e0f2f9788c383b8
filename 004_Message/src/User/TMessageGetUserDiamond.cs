using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Get or update Diamond, simulates a GUI - both client and server side.
    /// </summary>
    /// <remarks>
    /// Version 5.24.19
    /// </remarks>
    [ODXType(HasConstraints=true)]
    public class TMessageGetUserDiamond: TMessage
    {
        /// <summary>
        /// All fields are optional, so a request may leave user, campaign or amount at zero.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public int UserId;

        /// <summary>
        /// Campaign the diamond balance belongs to.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public int IdCampaign;

        /// <summary>
        /// Balance to read or to update.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public int Diamond;

        /// <summary>
        /// Diamond exchanges are excluded from message logging.
        /// </summary>
        public override bool DoNotLog
        {
            // Constant, so no instance of this message is ever logged.
            get { return true; }
        }
    }
}
