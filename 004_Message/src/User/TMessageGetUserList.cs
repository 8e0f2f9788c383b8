/*
 * Admin-only search for users: Filter and the paging values (PageIndex, PageSize) shape the
 * search, and ListIdLogin holds int/string pairs.
 */
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Message.Common;

namespace Message.User
{
    /// <summary>
    /// For admin only, being able to search for users.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageGetUserList: TMessage
    {
        /// <summary>
        /// Filter and both paging fields are optional, so each may stay at its default of null or
        /// zero.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public string Filter;

        [ODXPropertyOrField(IsMandatory=false)]
        public int PageIndex;

        [ODXPropertyOrField(IsMandatory=false)]
        public int PageSize;

        [ODXPropertyOrField(IsMandatory=false)]
        public TList<TMsgStructIntString> ListIdLogin;
    }
}
