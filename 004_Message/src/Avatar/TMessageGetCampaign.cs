/*
 * Message that describes a campaign: world size, pixel dimensions, image version, survival map,
 * map list and dealers. It mirrors the avatar campaign message but has no avatar-specific
 * completion flag.
 */
using Common;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageGetCampaign : TMessage
	{
		[ODXAttribute()]
		public int IdCampaign;
		[ODXAttribute()]
		public TVector2D WorldSize;
		[ODXAttribute()]
		public int PixelX;
		[ODXAttribute()]
		public int PixelY;
		[ODXAttribute()]
		public int IdImageVer;
		[ODXAttribute()]
		public int SurvivalMap;
		[ODXAttribute()]
		public TList<TMsgStructCampaign> MapList;
		[ODXAttribute()]
		public TList<TMsgStructDealer> DealerList;
	}
}
