/*
 * Message that returns an avatar's view of its campaign: world size, pixel dimensions, background
 * image version, campaign maps, dealers, survival map, and whether the avatar or one of the same
 * type already completed it.
 */
using Common;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageGetAvatarCampaign : TMessage
	{
		[ODXAttribute()]
		public int IdAvatar;
		[ODXAttribute()]
		public TVector2D WorldSize;
		[ODXAttribute()]
		public int PixelX;
		[ODXAttribute()]
		public int PixelY;
		[ODXAttribute()]
		public int IdImageVer;
		[ODXAttribute()]
		public TList<TMsgStructCampaignMap> CampaignMapList;
		[ODXAttribute()]
		public TList<TMsgStructDealer> DealerList;
		[ODXAttribute()]
		public int SurvivalMap;
		[ODXAttribute()]
		public bool AlreadyCompletedByAvatarOrAvatarOfSameType;
	}
}
