/*
 * Asks for the high-score rows of one map version; the rows come back in the inherited Table.
 */
using Common.Generic;
using Common.Protocol;
using Common.ODX;
using Message.Table;

namespace Message.Map
{
	public class TMessageGetHighScoreList : TMessageReturnTable
	{
	    [ODX]
	    public int IdMapVer;

	} // TMessageGetHighScoreList
}
