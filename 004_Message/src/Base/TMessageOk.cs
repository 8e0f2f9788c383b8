/*
 * Message without fields; its type is the only data it carries.
 */
using Common.Protocol;

namespace Message.Base
{
	public class TMessageOk : TMessage
	{
		public TMessageOk () : base()
		{
		}
	}
}
