/*
 * Message that carries an avatar id and a level.
 */
using Common;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageGetDefaultAvatar : TMessage
	{
		[ODXAttribute()]
		public int IdAvatar;
		[ODXAttribute()]
		public int Level;
	}
}
