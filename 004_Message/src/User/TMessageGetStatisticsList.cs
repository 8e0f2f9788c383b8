using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
	/// <summary>
	/// Contain statistics information (name/type).
	/// </summary>
    [ODXType(HasConstraints=true)]
	public class TMsgStructStatistics: TSuper
	{
		/// <summary>
		/// Mandatory fields; Id is the value to pass as TMessageGetStatistics.IdStatistics.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int Id;

		/// <summary>
		/// Display name of the statistic.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public string Name;

		/// <summary>
		/// Kind of statistic as an integer code.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int Type;
	}

	/// <summary>
	/// Get list of statistic available for a specific campaign.
	/// </summary>
    [ODXType(HasConstraints=true)]
	public class TMessageGetStatisticsList: TMessage
	{
		/// <summary>
		/// Mandatory; the list returned covers this campaign only.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int IdCampaign;

		/// <summary>
		/// Returned data, null in sending.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public TList<TMsgStructStatistics> List;
	}
}
