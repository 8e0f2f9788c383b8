/*
 * Message with an ordering number, exception flag, text and start date, all serialized through
 * ODX.
 */
using System;
using Common.ODX;
using Common.Protocol;

namespace Message.Base
{
	public class TMessageAssertAsync : TMessage
	{
		[ODX]
		public int Order;

		[ODX]
		public bool IsException;

		[ODX]
		public string Message;

		[ODX]
		public DateTime DateStart;

		public TMessageAssertAsync() :
			base()
		{
		}
	}
}
