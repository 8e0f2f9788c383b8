/*
 * Request that names an avatar and a campaign map, and returns CompressedExploredMap.
 */
using Common.Protocol;
using Common.ODX;

namespace Message.Map
{
	// Param -> Result
	public class TMessageAskExploredMap : TMessage
	{
	    [ODX]
		public int IdAvatar;

		[ODX]
		public int IdCampaignMap;

        [ODX]
		public byte[] CompressedExploredMap; // result

	} // TMessageAskExploredMap
}
