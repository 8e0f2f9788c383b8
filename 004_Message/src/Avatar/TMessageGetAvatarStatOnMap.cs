/*
 * Message that carries an avatar's best time on one map version.
 */
using Common;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageGetAvatarStatOnMap : TMessage
	{
		[ODXAttribute()]
		public int IdAvatar;
		[ODXAttribute()]
		public int IdMapVer;
		[ODXAttribute()]
		public double BestTime;
	}
}
