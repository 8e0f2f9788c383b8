using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Create new user.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageCreateNewUser: TMessage
    {
        /// <summary>
        /// The pattern matches forbidden characters and is inversed, so any non-printable ASCII or
        /// any of ; ~ % ? " ' / \ rejects the login.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true, RegexMatching=@"[^\x20-\x7E]|[;~%\?""'/\\]", RegexMatchingShouldBeInversed=true)]
        public string Login;

        /// <summary>
        /// Carries a hash already computed by the sender, never the plain password.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public string PasswordSha256Base64;

        [ODXPropertyOrField(IsMandatory=true, RegexMatching=@"^[""\w\-\+\._]+@[\w\-\+\._]+\.\w+$")]
        public string Email;

        /// <summary>
        /// Returned value after the user is created.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public int UserId;

        /// <summary>
        /// Returned value after the user is created.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public int RootDirectoryId;
    }
}
