/*
 * Image record with SizeX, SizeY, integer A, R, G and B values, and raw bytes, plus a static pixel
 * limit.
 */
using Common.Geom;
using Common.ODX;

namespace Message.Image
{
	public class TMsgStructImage : TSuper
	{
	    [ODX]
		public int SizeX;

		[ODX]
		public int SizeY;

		[ODX]
		public int A;

		[ODX]
		public int R;

		[ODX]
		public int G;

		[ODX]
		public int B;

		[ODX]
		public byte[] BinaryData;

        /// <summary>
        /// Tests the bit of value 8 in TLeef.MASK: when it is clear the limit is 256, when it is
        /// set the limit is 64.
        /// </summary>
        public static int LIMIT_PIXEL { get { return (TLeef.MASK & 8) == 0 ? 256 : 64; } }

	} // TMsgStructImage
}
