using Common.Avatar;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Optain achievement of user campaign, only current user.
    /// Also return daily achievement.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageGetUserAchievement: TMessage
    {
        /// <summary>
        /// Campaign ID.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public int IdCampaign;

        /// <summary>
        /// To force loading achievement, please set Year & Day as well.
        /// Return data.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public TList<TUserAchievement> List;

        /// <summary>
        /// From database.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public TList<TUserAchievement> ListDaily;



#region Recurring Achievement

        /// <summary>
        /// To force loading achievement, please set Year & Day as well.
        /// If this field is Filled in (ie not 0, strictly positive), Year will
        /// be ignored.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public int Year;
        /// <summary>
        /// See TDaily for more details.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public int Day;
        #endregion
    }
}
