/*
 * Carries Kongregate credentials for a login check: a long user id, a game auth token, a pseudo, a
 * hidden user id, the current guest user id and an IsUnity flag. It also holds campaign, UTC
 * offset and the user detail, day count and gift index fields shared with the other login check
 * messages.
 */
using Common.CommandBase;
using Common.Protocol;
using Common.ODX;
using Common.Base;
using Common.Generic;

namespace Message.User {
	public class TMessageCheckKongregate : TMessage {
		[ODXAttribute()]
		public long KongregateUserId;
		
		[ODXAttribute()]
		public string KongregateGameAuthToken;

		[ODXAttribute()]
		public string KongregatePseudo;
		
		[ODXAttribute()]
		public int KongregateHiddenUserId;

		[ODXAttribute()]
		public int CurrentGuestUserId;
		
		[ODXAttribute()]
		public bool IsUnity;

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
		
		
		public TMessageCheckKongregate ( ) {
		}

	}
}
