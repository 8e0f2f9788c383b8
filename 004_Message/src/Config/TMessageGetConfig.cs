/*
 * Configuration message with a campaign id and name, client environment details (browser, product,
 * platform, user agent, cookies) and mode flags. It also holds an I18N hash, shared constants,
 * several URLs, a byte array of artifact ids and a list of server actions.
 */
using Common.ODX;
using Common.Protocol;
using Message.Action;
using Message.Ressource;
using Common.Generic;

namespace Message.Config
{
	public class TMessageGetConfig : TMessage
	{
		[ODX]
		public int IdCampaign;

		[ODX]
		public string Name;

		[ODX]
		public string BrowserVersion;

		[ODX]
		public string ProductName;

		[ODX]
		public string ProductVersion;

		[ODX]
		public string Platform;

		[ODX]
		public string UserAgent;

		[ODX]
		public bool CookiesEnabled;

		[ODX]
		public bool IsProd;

		[ODX]
		public bool IsMultiplayerAvailable;

		[ODX]
		public int I18NHash;

		[ODX]
		public TConst Const;

		[ODX]
		public string ShopURL;

		[ODX]
		public string ShopURL_Gold;

		[ODX]
		public string HomeURL;

		[ODX]
		public string PlayFromFacebookURL;

		[ODX]
		public byte[] ArtifactIdList;

		[ODX]
		public TList<TServerAction> ServerActionList;

		public TMessageGetConfig ()
		{
		}
	}
}
