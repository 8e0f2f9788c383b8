/*
 * Message that records an avatar finishing a campaign map, with a separate flag for each
 * difficulty level.
 */
using Common;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageSetFinishedMap : TMessage
	{
		[ODXAttribute()]
		public int IdAvatar;
		[ODXAttribute()]
		public int IdCampaignMap;
		[ODXAttribute()]
		public bool CompletedEasy;
		[ODXAttribute()]
		public bool CompletedNormal;
		[ODXAttribute()]
		public bool CompletedHard;
	}
}
