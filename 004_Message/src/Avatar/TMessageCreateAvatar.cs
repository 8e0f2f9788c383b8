/*
 * Message that creates an avatar of a given unit type within a campaign, optionally with reference
 * to a reset avatar.
 */
using Common;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageCreateAvatar : TMessage
	{
		[ODXAttribute()]
		public int IdAvatarUnitType;
		[ODXAttribute()]
		public string Name;
		[ODXAttribute()]
		public TMsgStructAvatar MsgStructAvatar;
		[ODXAttribute()]
		public int IdCampaign;
		[ODXAttribute()]
		public int ResetedAvatarId;
	}
}
