/*
 * Message that sets an avatar's characteristics and can be merged with another such message for
 * the same avatar.
 */
using Common;
using Common.Avatar;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageSetAvatarCaracteristics : TMessage
	{
		[ODXAttribute()]
		public int IdAvatar;
		[ODXAttribute()]
		public TCaracteristics Caracteristics;
		/// <summary>
		/// Merging succeeds only when the argument targets the same IdAvatar, and the result is the
		/// argument, so its characteristics are kept.
		/// </summary>
		public override bool CanBeMergedWith(TMessage message, out TMessage mergedMessage)
		{
			mergedMessage = message;
			return message is TMessageSetAvatarCaracteristics && ((TMessageSetAvatarCaracteristics)message).IdAvatar == this.IdAvatar;
		}
	}
}
