using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Since version 5.31.0, this is the new way to spend Diamond.
    /// 
    /// Spend Diamond of a user, to buy avatars, troops, spells etc.
    /// </summary>
    /// <remarks>
    /// Version 5.24.19 to 5.27.9
    /// </remarks>
    [ODXType(HasConstraints=true)]
    public class TMessageSpendUserDiamond: TMessage
    {
        /// <summary>
        /// User ID, for log purpose only.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public int UserId;

        /// <summary>
        /// All fields optional; zero means not given.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public int IdCampaign;

        /// <summary>
        /// Amount of diamond to spend.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public int Diamond;

        /// <summary>
        /// Product type and index together pick the item bought.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = false)]
        public int TargetProductType;

        [ODXPropertyOrField(IsMandatory = false)]
        public int TargetProductIndex;

        /// <summary>
        /// Avatar concerned by the purchase, when one is.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = false)]
        public int AvatarId;
    }
}
