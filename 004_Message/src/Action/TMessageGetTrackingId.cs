/*
 * Message that carries a single integer Id and has no behavior of its own.
 */
using System;
using Common;
using Common.ODX;
using Common.Protocol;

namespace Message.Action
{
	public class TMessageGetTrackingId : TMessage
	{
		[ODXAttribute()]
		public int Id;
	}
}
