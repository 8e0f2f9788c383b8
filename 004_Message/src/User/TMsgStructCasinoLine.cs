using Common.ODX;
using Common.Protocol;
using Message.Common;
using Common.Generic;

namespace Message.User
{
	/// <summary>
	/// Describe a reel.
	/// </summary>
    [ODXType(HasConstraints=true)]
	public class TMsgStructCasinoLine: TSuper
	{
		/// <summary>
		/// ID of line.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int Id;

		/// <summary>
		/// Icon of line.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int Icon;

		/// <summary>
		/// Win by pair.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int PairWin;

		/// <summary>
		/// Win by triplet.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int TripletWin;
	}
}
