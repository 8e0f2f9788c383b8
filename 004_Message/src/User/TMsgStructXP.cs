using Common.ODX;
using Common.Protocol;
using Message.Common;

namespace Message.User
{
	/// <summary>
	/// Contain how much XP was earned for what map.
	/// </summary>
    [ODXType(HasConstraints=true)]
	public class TMsgStructXP: TSuper
	{
		/// <summary>
		/// XP earned.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int XP;

		/// <summary>
		/// Map ID.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int IdMapVer;

		/// <summary>
		/// Map Name (Not CampaignName).
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public string Name;

		/// <summary>
		/// Image of the map.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int IdImageVer;

		/// <summary>
		/// When the XP was earned.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public System.DateTime DateTime;
	}
}
