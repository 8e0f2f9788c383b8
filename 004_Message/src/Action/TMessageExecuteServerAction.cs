/*
 * Message with the inputs for running one server action: the action id, the campaign, an avatar id
 * or zero, and equipment or null.
 */
using System;
using Common;
using Common.ODX;
using Common.Protocol;

namespace Message.Action
{
	public class TMessageExecuteServerAction : TMessage
	{
		[ODXAttribute()]
		public int ServerActionId;
		[ODXAttribute()]
		public int IdCampaign;
		[ODXAttribute()]
		public int AvatarIdOrZero;
		[ODXAttribute()]
		public global::Common.Avatar.TEquipment EquipmentOrNull;
	}
}
