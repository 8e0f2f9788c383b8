/*
 * Returns published maps in two forms: the user's own list and a list of groups, each with its own
 * maps.
 */
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.Map
{
	// Param -> Result
	public class TMessageGetPublishedMapList : TMessage
	{
		[ODX]
		public TList<TMsgStructPublishedMap> UserPublishedMapList;

		[ODX]
		public TList<TMsgStructGroupPublishedMapList> GroupList;
	} // TMessageGetPublishedMapList
}
