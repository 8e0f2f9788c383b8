/*
 * Requests playable maps using the IsForAdmin, KeepSolo and KeepMulti flags, and returns official
 * and community map lists.
 */
using Common.Generic;
using Common.Protocol;
using Common.ODX;

namespace Message.Map
{
	public class TMessageGetPlayable : TMessage
	{
	    [ODX]
	    public bool IsForAdmin;

		[ODX]
		public bool KeepSolo;

		[ODX]
		public bool KeepMulti;

		[ODX]
		public TList<TMsgStructPlayableMap> MapListOfficial;

		[ODX]
		public TList<TMsgStructPlayableMap> MapListCommunity;

	} // TMessageGetPlayable
}
