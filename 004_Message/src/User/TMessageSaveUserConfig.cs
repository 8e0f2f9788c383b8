using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Save user config data, not user created, but what the user configured.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageSaveUserConfig: TMessage
    {
        /// <summary>
        /// Optional and sent whole; the config replaces the stored one.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public TMsgStructUserConfig MsgStructUserConfig;
    }
}
