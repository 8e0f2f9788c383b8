/*
 * A plain float segment value with two endpoints, which TPolygon2D_F.GetSegmentList builds from
 * its consecutive points.
 */
namespace Common.Geom
{
    /// <summary>
    /// Single-precision twin of TSegment2D.
    /// </summary>
    public struct TSegment2D_F
    {
        public TVector2D_F P1;
        public TVector2D_F P2;

        public TSegment2D_F(TVector2D_F p1, TVector2D_F p2)
        {
            P1 = p1;
            P2 = p2;
        }
    }
}
