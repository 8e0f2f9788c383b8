/*
 * Pairs an IdVer number with a raw byte payload.
 */
using Common.Generic;
using Common.ODX;

namespace Message.Image
{
	public class TMsgStructImageGroupItem : TSuper
	{
	    [ODX]
		public int IdVer;

		[ODX]
		public byte[] BinaryData;
	} // TMsgStructImageGroupItem
}
