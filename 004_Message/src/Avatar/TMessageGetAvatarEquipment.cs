/*
 * Message that returns one avatar's summary, its equipment and its characteristics.
 */
using Common;
using Common.Avatar;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageGetAvatarEquipment : TMessage
	{
		[ODXAttribute()]
		public int IdAvatar;
		[ODXAttribute()]
		public TMsgStructAvatar Avatar;
		[ODXAttribute()]
		public TEquipment Equipment;
		[ODXAttribute()]
		public TCaracteristics Caracteristics;
	}
}
