/*
 * Minimal user record of a numeric Id and a Login string.
 */
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Local user data.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMsgStructUser: TSuper
    {
        [ODXPropertyOrField(IsMandatory=true)]
        public int Id;

        [ODXPropertyOrField(IsMandatory=true)]
        public string Login;

        public TMsgStructUser()
        {
        }

        /// <summary>
        /// Sets both fields at once; without arguments Id stays zero and Login null.
        /// </summary>
        public TMsgStructUser(int id, string login)
        {
            Id = id;
            Login = login;
        }
    }

}
