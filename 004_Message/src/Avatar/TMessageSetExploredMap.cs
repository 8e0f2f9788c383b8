/*
 * Message that stores an avatar's explored-area data for one campaign map as compressed bytes, and
 * can be merged with another such message.
 */
using Common;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageSetExploredMap : TMessage
	{
		[ODXAttribute()]
		public int IdAvatar;
		[ODXAttribute()]
		public int IdCampaignMap;
		[ODXAttribute()]
		public byte[] CompressedExploredMap;
		/// <summary>
		/// Both IdAvatar and IdCampaignMap must match to merge, so data for different maps of the
		/// same avatar is never combined, and the argument becomes the result.
		/// </summary>
		public override bool CanBeMergedWith(TMessage message, out TMessage mergedMessage)
		{
			mergedMessage = message;
			return message is TMessageSetExploredMap &&
				((TMessageSetExploredMap)message).IdAvatar == IdAvatar &&
				((TMessageSetExploredMap)message).IdCampaignMap == IdCampaignMap;
		}
	}
}
