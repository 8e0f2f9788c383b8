using Common.CommandBase;
using Common.Protocol;
using Common.ODX;
using Message.Common;
using Common.World;
using Common.Generic;

namespace Message.User {
	/// <summary>
	/// Message cancel a user gift
	/// </summary>
	public class TMessageCancelUserGift : TMessage {
		
		/// <summary>
		/// Id of the pending gift to cancel.
		/// </summary>
		[ODXAttribute]
		public int UserGiftId;

		public TMessageCancelUserGift () {
		}
	}
}
