/*
 * Carries a Joomla user id and session id, a Facebook login flag with an optional Facebook id,
 * campaign and UTC offset. It also holds the user detail, consecutive day count and gift index
 * fields shared with the other login check messages.
 */
using Common.CommandBase;
using Common.Protocol;
using Common.ODX;

namespace Message.User {
	public class TMessageCheckJoomlaSession : TMessage {
		[ODXAttribute]
		public string IdFacebookOrNull;

		[ODXAttribute()]
		public bool IsFacebookLogin;
		
		[ODXAttribute()]
		public int JoomlaUserId;
		
		[ODXAttribute()]
		public string JoomlaSessionId;
		
		[ODXAttribute()]
		public int IdCampaign;

		[ODXAttribute()]
		public int UtcOffset;
		
		[ODXAttribute()]
		public TMsgStructUserDetail MsgStructUserDetail;
		
		[ODXAttribute()]
		public int ConsecutiveDaysCount;

		[ODXAttribute()]
		public int GiftIndiceOrMinusOne; // -1 : New gift begins , index of a beginned gift, +X to skip
		
		
		public TMessageCheckJoomlaSession ( ) {
		}
	}
}
