using Common.ODX;
using Common.Protocol;

namespace Message.User
{
	/// <summary>
	/// Create user credit line if not exist.
	/// </summary>
    [ODXType(HasConstraints=true)]
	public class TMessageCreateCredit: TMessage
	{
		/// <summary>
		/// Mandatory; the credit line is created for this user only when it does not exist yet.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int UserId;
	}
}
