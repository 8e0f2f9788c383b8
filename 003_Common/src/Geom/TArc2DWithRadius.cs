using Common.Helper;

namespace Common.Geom
{
    /// <summary>
    /// The part of the disc of Radius around the arc's centre that lies in the arc's sector; the
    /// path finder checks that no wall cuts it before turning round a corner.
    /// </summary>
    public class TArc2DWithRadius
    {
        public readonly TArc2D Arc;
        public readonly double Radius;

        public TArc2DWithRadius(TVector2D center, TVector2D begin, TVector2D end, double radius)
        {
            Arc = new TArc2D(center, begin, end);
            Radius = radius;
        }

        /// <summary>
        /// Holds the centre, the two ray ends at Radius and each axis extreme of the circle that
        /// falls within the sector.
        /// </summary>
        public TBoundingBox2D GetBoundingBox()
        {
            TVector2D u = Arc.Begin.Remove(Arc.Center).NormalizeOrSetToDefault();
            TVector2D w = Arc.End.Remove(Arc.Center).NormalizeOrSetToDefault();
            if (THelperGeom.CCW(u, w) < 0)
            {
                TVector2D tmp = u;
                u = w;
                w = tmp;
            }
            TBoundingBox2D ret = new TBoundingBox2D(Arc.Center);
            ret = ret.Grow(Arc.Center.Add(u.Multiply(Radius)));
            ret = ret.Grow(Arc.Center.Add(w.Multiply(Radius)));
            TVector2D[] axisArray = new TVector2D[] { new TVector2D(1, 0), new TVector2D(0, 1), new TVector2D(-1, 0), new TVector2D(0, -1) };
            foreach (TVector2D axis in axisArray)
            {
                if (THelperGeom.CCW(u, axis) >= 0 && THelperGeom.CCW(axis, w) >= 0)
                {
                    ret = ret.Grow(Arc.Center.Add(axis.Multiply(Radius)));
                }
            }
            return ret;
        }
    }
}
