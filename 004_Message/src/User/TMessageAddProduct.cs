/*
 * Names a product id and a campaign id for adding a product.
 */
using Common.CommandBase;
using Common.Protocol;
using Common.ODX;

namespace Message.User {
	public class TMessageAddProduct : TMessage {
		[ODXAttribute]
		public int IdProduct;

		[ODXAttribute]
		public int IdCampaign;

		public TMessageAddProduct() {}
	}
}
