/*
 * Serializable campaign entry: map id, condition string on the previous map, a versioned message
 * reference, image, X/Y position, optional map version for updates, name and description ids as
 * ints, production flag, XP, icon and world size.
 */
using Common.ODX;
using Common.Protocol;
using Common.Generic;
using Common.Geom;
using Common.Avatar;
using Common.World;

namespace Message.Avatar
{
	public class TMsgStructCampaign : TSuper
	{
		[ODX]
		public int IdCampaignMap;

		[ODX]
		public string ConditionOnPreviousMap;

		[ODX]
		public Message.Common.TMessageIdVerIdVer MessageIdVerIdVer;

		[ODX]
		public int IdImageVer;

		[ODX]
		public double X;

		[ODX]
		public double Y;

		[ODX]
		public int IdMapVerIfUpdate;

		[ODX]
		public int Name;

		[ODX]
		public int Description;

		[ODX]
		public bool IsInProd;

		[ODX]
		public int XP;

		[ODX]
		public int Icon;

		[ODX]
		public TVector2D WorldSize;

		public TMsgStructCampaign ()
		{
		}
	}
}
