using Common.CommandBase;
using Common.Protocol;
using Common.ODX;
using Common.Base;

namespace Message.User {
	/// <summary>
	/// Message change the password of a user
	/// </summary>
	public class TMessageChangePassword : TMessage {
		
		/// <summary>
		/// Passwords are sent as base64-encoded SHA-256 hashes, never in plain text.
		/// </summary>
		[ODXAttribute()]
		public string OldPasswordSha256Base64;
		
		[ODXAttribute()]
		public string NewPasswordSha256Base64;
	
		[ODXAttribute()]
		public int UserId;

		
		public TMessageChangePassword () {
		}

	}
}
