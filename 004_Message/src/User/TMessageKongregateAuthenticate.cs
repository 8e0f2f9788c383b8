using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Authenticate a user in Kongregate.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageKongregateAuthenticate : TMessage
    {
        /// <summary>
        /// Kongregate user Id.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public long KongregateUserId;

        /// <summary>
        /// Private key from kongregate.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public string GameAuthToken;

        /// <summary>
        /// Kongregate username.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public string KongregateUserName;

        /// <summary>
        /// Is this the Unity API?
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public bool IsUnity;
    }
}
