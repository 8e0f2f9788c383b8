/*
 * Message that stores world persistent data for one avatar on one campaign map.
 */
using Common;
using Common.ODX;
using Common.Protocol;
using Common.World;

namespace Message.Avatar
{
	public class TMessageSetWorldPersistentData : TMessage
	{
		[ODXAttribute()]
		public int IdAvatar;
		[ODXAttribute()]
		public int IdCampaignMap;
		[ODXAttribute()]
		public TWorldPersistentData WorldPersistentData;
	}
}
