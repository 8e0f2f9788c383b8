using Common.Protocol;
using Common.Generic;
using Common.ODX;

namespace Message.User {
	/// <summary>
	/// Logs in by Unity id, with the same campaign and daily-gift fields as the other login
	/// messages.
	/// </summary>
	public class TMessageCheckUnity : TMessage {
		[ODXAttribute()]
		public string UnityId;
	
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
		
		public TMessageCheckUnity ( ) {
		}
	}
}
