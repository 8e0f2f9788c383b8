/*
 * Message that carries the full list of dealers.
 */
using Common;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using System.Collections.Generic;

namespace Message.Avatar
{
	public class TMessageGetDealerList : TMessage
	{
		[ODXAttribute()]
		public TList<TMsgStructDealer> List;
	}
}
