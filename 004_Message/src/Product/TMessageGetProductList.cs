/*
 * Holds a list of products, each one a TMsgStructProduct.
 */
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.Product
{
	public class TMessageGetProductList : TMessage
	{
		[ODX]
		public TList<TMsgStructProduct> ProductList;

	} // TMessageGetProductList
}
