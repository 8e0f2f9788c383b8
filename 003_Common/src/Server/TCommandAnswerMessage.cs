/*
 * Answer command carrying one serialized TMessage, with no ExecuteAtomic override.
 */
using Common.Protocol;
using Common.World;
using Common.ODX;

namespace Common.Server
{
	public class TCommandAnswerMessage : TCommandAnswer
	{
		
		[ODX]
        public TMessage Message;
		
		public TCommandAnswerMessage()
		{
		}
	}
}
