/*
 * Serializable 2D point wrapping a TVector2D. It can be built empty, from a vector, or from raw x
 * and y values.
 */
using Common.Protocol;
using Common.ODX;
using Common.Geom;

namespace Message.Common
{
	public class TMsgStructPoint : TSuper
	{
		[ODX]
		public TVector2D Point;

		public TMsgStructPoint ()
		{
		}

		public TMsgStructPoint (TVector2D v)
		{
			Point = v;
		}

		public TMsgStructPoint (double x, double y)
		{
			Point = new TVector2D (x, y);
		}
	}
}
