/*
 * Message wrapping a single integer id, which can be set through the constructor.
 */
using Common.ODX;
using Common.Protocol;

namespace Message.Common
{
	public class TMessageId : TMessage
	{
		[ODX]
		public int Id;

		public TMessageId () :
			base()
		{
		}

		public TMessageId (int id) :
			base()
		{
			Id = id;
		}
	}
}
