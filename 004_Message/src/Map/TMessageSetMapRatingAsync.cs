/*
 * Carries a double Rating value for one map version.
 */
using Common.Protocol;
using Common.ODX;

namespace Message.Map
{
	public class TMessageSetMapRatingAsync : TMessage
	{
	    [ODX]
		public int IdMapVer;

		[ODX]
		public double Rating;

	} // TMessageSetMapRatingAsync
}
