/*
 * Message that carries the id of the avatar to delete.
 */
using Common;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageDeleteAvatar : TMessage
	{
		[ODXAttribute()]
		public int IdAvatar;
	}
}
