using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Information about the groups which this user is a member of
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMsgStructUserGroupMembership: TSuper
    {
        /// <summary>
        /// All fields mandatory.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public int GroupId;

        [ODXPropertyOrField(IsMandatory=true)]
        public string GroupName;

        [ODXPropertyOrField(IsMandatory=true)]
        public int RootDirectoryId;

        /// <summary>
        /// IsMaster and IsCompanion describe the user's role in this group.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public bool IsMaster;

        [ODXPropertyOrField(IsMandatory=true)]
        public bool IsCompanion;
    }
}
