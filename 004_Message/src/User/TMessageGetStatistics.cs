using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
	/// <summary>
	/// Contain user statistics.
	/// </summary>
    [ODXType(HasConstraints=true)]
	public class TMsgStructUserStatistics: TSuper
	{
		/// <summary>
		/// All four fields are mandatory, so every row returned in TMessageGetStatistics.List
		/// carries user, name, rank and value.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int UserId;

		/// <summary>
		/// Display name of the user for this row.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public string UserName;

		/// <summary>
		/// Position of the user for the chosen statistic.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int Rank;

		/// <summary>
		/// Statistic value the rank is computed from.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int Value;
	}

	/// <summary>
	/// Search into sinbad statistics.
	/// </summary>
    [ODXType(HasConstraints=true)]
	public class TMessageGetStatistics: TMessage
	{
		/// <summary>
		/// Can be 0, in this case all users should be tested. Either this param or IdCampaign MUST be fill.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public int IdUser;

        /// <summary>
        /// Normally set in user's config. Can be 0 if you specify IdUser.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = false)]
        public int IdCampaign;

		/// <summary>
		/// Normally set in campaign data. Can be 0 if you specify IdUser.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public int IdStatistics;

		/// <summary>
		/// O for unlimited period.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public int Period;

		/// <summary>
		/// Only users related.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public bool CloseToUser;

		/// <summary>
		/// Used only if current IdUser is zero or not filled in.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public int PageIndex;

		/// <summary>
		/// Used only if current IdUser is zero or not filled in.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public int PageSize;

		/// <summary>
		/// Return data.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public TList<TMsgStructUserStatistics> List;

		/// <summary>
		/// Return data.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public int Total;

		/// <summary>
		/// Return data.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public int Rank;
    }
}
