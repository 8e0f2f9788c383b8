/*
 * Carries a login, a password digest string, a simulated login and the campaign for a password
 * check. It also holds the UTC offset, user detail, day count and gift index fields shared with
 * the other login check messages.
 */
using Common.CommandBase;
using Common.Protocol;
using Common.ODX;

namespace Message.User {
	public class TMessageCheckPassword : TMessage {
		
		[ODXAttribute]
		public string Login;
		[ODXAttribute]
		public string PasswordSha256Base64;
		[ODXAttribute]
		public string LoginSimulated;
		[ODXAttribute]
		public int IdCampaign;
		
		[ODXAttribute()]
		public int UtcOffset;
		
		[ODXAttribute()]
		public TMsgStructUserDetail MsgStructUserDetail;
	
		[ODXAttribute()]
		public int ConsecutiveDaysCount;
		
		[ODXAttribute()]
		public int GiftIndiceOrMinusOne; // -1 : New gift begins , index of a beginned gift, +X to skip


		public TMessageCheckPassword ( ) {
		}

	}
}
