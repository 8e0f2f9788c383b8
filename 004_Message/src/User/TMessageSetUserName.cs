using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Set a new user name for a specific campaign.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageSetUserName: TMessage
    {
        /// <summary>
        /// Id of campaign to apply user name, set to 0 for global username.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public int IdCampaign;

        /// <summary>
        /// Name of user, set to empty string to remove user name.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public string Name;
    }
}
