/*
 * Message that carries a list of avatar unit types, each one a full TMessageGetAvatarUnitType.
 */
using System.Collections.Generic;
using Common;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageGetAvatarUnitTypeList : TMessage
	{
		[ODXAttribute()]
		public TList<TMessageGetAvatarUnitType> List;
	}
}
