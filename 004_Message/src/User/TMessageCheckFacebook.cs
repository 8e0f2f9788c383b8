/*
 * Carries Facebook user id, access token, pseudo, campaign and UTC offset for a login check. It
 * also holds the user detail, consecutive day count and gift index fields, the same tail as the
 * other login check messages.
 */
using Common.CommandBase;
using Common.Protocol;
using Common.ODX;

namespace Message.User {
	public class TMessageCheckFacebook : TMessage {
		[ODXAttribute()]
		public string FacebookUserId;
		
		[ODXAttribute()]
		public string FacebookAccessToken;

		[ODXAttribute()]
		public string FacebookPseudo;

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

		public TMessageCheckFacebook ( ){
		}

	}
}
