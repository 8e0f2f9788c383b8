using Common.Protocol;
using Common.ODX;

namespace Message.Base
{
	/// <summary>
	/// Error reply. When IsFatal is set the connection is closed.
	/// </summary>
	public class TMessageError : TMessage
	{
		[ODX]
		public string Error;

		// incorrect message recognized by server, connection is closed
		[ODX]
		public bool IsFatal;

		public TMessageError () :
			base()
		{
		}

		public TMessageError (string error) : base()
		{
			Error = error;
		}
	}
}
