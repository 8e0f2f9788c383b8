/*
 * Message that requests a campaign's images, optionally only production ones, returning their
 * id-version list as a string.
 */
using Common;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageGetCampaignImages : TMessage
	{
		[ODXAttribute()]
		public int IdCampaign;
		[ODXAttribute()]
		public bool OnlyInProd;
		[ODXAttribute()]
		public string ImageIdVerList;
	}
}
