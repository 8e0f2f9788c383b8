/*
 * Message that sets an avatar's equipment and can be merged with another such message for the same
 * avatar.
 */
using Common;
using Common.Avatar;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageSetAvatarEquipment : TMessage
	{
		[ODXAttribute()]
		public int IdAvatar;
		[ODXAttribute()]
		public TEquipment Equipment;
		/// <summary>
		/// Merging succeeds only when the argument targets the same IdAvatar, and the result is the
		/// argument, so its equipment is kept.
		/// </summary>
		public override bool CanBeMergedWith(TMessage message, out TMessage mergedMessage)
		{
			mergedMessage = message;
			return message is TMessageSetAvatarEquipment && ((TMessageSetAvatarEquipment)message).IdAvatar == this.IdAvatar;
		}
	}
}
