using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Save keyboard linking as an edition tool. Used only by client.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageSaveUserKeyboard: TMessage
    {
        /// <summary>
        /// Shortcuts are sent as an untyped TSuper.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public TSuper KeyboardShortcuts;
    }
}
