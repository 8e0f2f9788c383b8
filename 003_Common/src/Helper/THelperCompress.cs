/*
 * Packs an angle into a short, scaled so that π maps to 32700, and packs two shorts into one int
 * with the first in the high half; each has an inverse.
 */
using System;

namespace Common.Helper
{
	public class THelperCompress
	{
		public static short CompressAngleToShort( double angle )
		{
			if ( angle > Math.PI ) angle -= 2 * Math.PI;
			else if ( angle < -Math.PI ) angle += 2 * Math.PI;

			short result = Convert.ToInt16( Math.Round( angle / Math.PI * 32700.0 ) );

			return result;
		}

		public static double DeCompressShortToAngle( short angle )
		{
			double result = angle * Math.PI / 32700.0;

			return result;
		}

		public static int ConcatTwoShortInAInt( short s1, short s2 )
		{
			ushort us1 = (ushort)s1;
			ushort us2 = (ushort)s2;

			// Casting through ushort stops sign extension, so s1 = -1 and s2 = 1 give 0xFFFF0001,
			// which unpacks back to -1 and 1.
			uint x = (uint)us1 << 16;

			uint y = us2;

			return (int)(x | y);
		}

		public static void DeConcatAIntToTwoShort( int i, out short s1, out short s2 )
		{
			uint x = (uint)i;

			uint xx = (x >> 16);
			uint yy = (x & 0x0000ffff);

			s1 = (short)(ushort)xx;
			s2 = (short)(ushort)yy;
		}
	}
}
