/*
 * Message that marks an avatar's campaign as finished.
 */
using Common;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageSetFinishedCampaign : TMessage
	{
		[ODXAttribute()]
		public int IdAvatar;
	}
}
