using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Message.Common;

namespace Message.User
{
	/// <summary>
	/// Get list of user ID to exclude from request (already requested by facebook software system).
	/// </summary>
    [ODXType(HasConstraints=true)]
	public class TMessageGetFacebookRequestExcludedUserList: TMessage
	{
		/// <summary>
		/// Returned data; each string is a user identifier to leave out of new requests.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public TList<TMsgStructString> List;
	}
}
