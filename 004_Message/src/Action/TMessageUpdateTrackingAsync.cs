/*
 * Message carrying an Id and a compressed byte array of out-game actions, which it allows to merge
 * with another such message.
 */
using System;
using Common;
using Common.ODX;
using Common.Protocol;

namespace Message.Action
{
	public class TMessageUpdateTrackingAsync : TMessage
	{
		[ODXAttribute()]
		public int Id;
		[ODXAttribute()]
		public byte[] CompressedOutGameActionList;
		/// <summary>
		/// Merging succeeds only with another TMessageUpdateTrackingAsync that has the same Id, and
		/// the result is the argument itself, taking nothing from this instance.
		/// </summary>
		public override bool CanBeMergedWith(TMessage message, out TMessage mergedMessage)
		{
			mergedMessage = message;
			return message is TMessageUpdateTrackingAsync && ((TMessageUpdateTrackingAsync)message).Id == Id;
		}
	}
}
