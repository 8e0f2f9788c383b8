/*
 * Changes a published map entry: the map version it refers to, its in-production flag and its
 * name.
 */
using Common.Protocol;
using Common.ODX;

namespace Message.Map
{
	public class TMessageUpdatePublishedMap : TMessage
	{
	    [ODX]
	    public int IdPublishedMap;

		[ODX]
        public int IdMapVer;

		[ODX]
		public bool IsInProd;

		[ODX]
		public string Name;
	} // TMessageUpdatePublishedMap
}
