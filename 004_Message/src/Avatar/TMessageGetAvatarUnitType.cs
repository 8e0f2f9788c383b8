/*
 * Message that returns the static info of one avatar unit type.
 */
using Common;
using Common.Avatar;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageGetAvatarUnitType : TMessage
	{
		[ODXAttribute()]
		public int IdAvatarUnitType;
		[ODXAttribute()]
		public TAvatarStaticInfo AvatarStaticInfo;
	}
}
