/*
 * Base class for messages whose result is a table, carried in Table.
 */
using Common.Generic;
using Common.Protocol;
using Common.ODX;
using Message.Common;

namespace Message.Table
{
	public class TMessageReturnTable : TMessage
	{
	    [ODX]
		public TMsgStructTable Table;

	} // TMessageReturnTable
}
