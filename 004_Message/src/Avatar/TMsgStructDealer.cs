/*
 * Serializable dealer record: id, name, image, previous campaign map, position and size as
 * doubles, and owning campaign.
 */
using Common.ODX;
using Common.Protocol;
using Common.Avatar;

namespace Message.Avatar
{
	public class TMsgStructDealer : TSuper
	{
		[ODX]
		public int IdDealer;

		[ODX]
		public string Name;

		[ODX]
		public int IdImageVer;

		[ODX]
		public int IdPreviousCampaignMap;

		[ODX]
		public double X;

		[ODX]
		public double Y;

		[ODX]
		public double SizeX;

		[ODX]
		public double SizeY;

		[ODX]
		public int IdCampaign;

		public TMsgStructDealer ()
		{
		}
	}
}
