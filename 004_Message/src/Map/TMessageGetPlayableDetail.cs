/*
 * Looks up one map version and carries its playable-map description back in MsgStructPlayableMap.
 */
using Common.Generic;
using Common.Protocol;
using Common.ODX;

namespace Message.Map
{
	public class TMessageGetPlayableDetail : TMessage
	{
	    [ODX]
        public int IdMapVer;

		[ODX]
		public TMsgStructPlayableMap MsgStructPlayableMap;

	} // TMessageGetPlayableDetail
}
