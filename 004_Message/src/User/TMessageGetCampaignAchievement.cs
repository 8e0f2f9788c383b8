using Common.Avatar;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
	/// <summary>
	/// Optain achievements of campaign.
	/// </summary>
    [ODXType(HasConstraints=true)]
	public class TMessageGetCampaignAchievement: TMessage
	{
		/// <summary>
		/// Campaign Id.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int IdCampaign;

		/// <summary>
		/// Only for admin.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public bool IsForAdmin;

        /// <summary>
        /// If this is a daily achievement, what is the year we want data from?
        /// </summary>
        [ODXPropertyOrField(IsMandatory = false)]
        public int Year;

        /// <summary>
        /// If this is a daily achievement, what is the day we want data from?
        /// </summary>
        [ODXPropertyOrField(IsMandatory = false)]
        public int Day;

        /// <summary>
        /// Returned data, null in sending.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
		public TList<TMsgStructAchievement> AchievementList;

        /// <summary>
        /// Returned data, null in sending.
        /// List of recurring achievement that are daily achievement. 
        /// This is a potentially big list (*number of days since beginning of campaign)
        /// </summary>
        [ODXPropertyOrField(IsMandatory = false)]
        public TList<TMsgStructAchievementSimple> AchievementDailyList;
	}
}
