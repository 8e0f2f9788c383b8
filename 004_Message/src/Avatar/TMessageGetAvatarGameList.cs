/*
 * Message that returns the game table for a user and avatar as a TMsgStructTable.
 */
using Common;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Message.Common;

namespace Message.Avatar
{
	public class TMessageGetAvatarGameList : TMessage
	{
		[ODXAttribute()]
		public int UserId;
		[ODXAttribute()]
		public int IdAvatar;
		[ODXAttribute()]
		public TMsgStructTable Table;
	}
}
