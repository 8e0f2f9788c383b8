using Common.ODX;
using Common.Protocol;
using Common.Generic;

namespace Message.User
{
    /// <summary>
    /// Return casino settings.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageGetCasino: TMessage
    {
        /// <summary>
        /// List of reel.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public TList<TMsgStructCasinoLine> LineList;
    }
}
