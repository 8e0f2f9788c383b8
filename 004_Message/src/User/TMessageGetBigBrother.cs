using Common.ODX;
using Common.Protocol;
using Message.Common;

namespace Message.User
{
	/// <summary>
	/// Big Brother, the query watching any user.
	/// </summary>
    [ODXType(HasConstraints=true)]
	public class TMessageGetBigBrother: TMessage
	{
		/// <summary>
		/// The user ID, &lt;= 0 for no user.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public int UserId;

		/// <summary>
		/// Data to read, null in exchange.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public TMsgStructTable Table;
	}
}
