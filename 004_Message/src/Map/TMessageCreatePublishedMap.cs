/*
 * Names a map version to publish, with an in-production flag and a name.
 */
using Common.Protocol;
using Common.ODX;

namespace Message.Map
{
	public class TMessageCreatePublishedMap : TMessage
	{
	    [ODX]
		public int IdMapVer;

		[ODX]
		public bool IsInProd;

		[ODX]
		public string Name;
	} // TMessageCreatePublishedMap
}
