/*
 * Message that lists a user's avatars in a campaign, with a flag to include deleted ones.
 */
using Common;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageGetAvatarList : TMessage
	{
		[ODXAttribute()]
		public int UserId;
		[ODXAttribute()]
		public int IdCampaign;
		[ODXAttribute()]
		public TList<TMsgStructAvatar> AvatarList;
		[ODXAttribute()]
		public bool KeepDeleted;
	}
}
