namespace Common.Geom
{
    /// <summary>
    /// A segment from P1 to P2, e.g. one side of a polygon.
    /// </summary>
    public struct TSegment2D
    {
        public TVector2D P1;
        public TVector2D P2;

        public TSegment2D(TVector2D p1, TVector2D p2)
        {
            P1 = p1;
            P2 = p2;
        }

        public TBoundingBox2D GetBoundingBox()
        {
            return new TBoundingBox2D(P1, P2);
        }
    }
}
