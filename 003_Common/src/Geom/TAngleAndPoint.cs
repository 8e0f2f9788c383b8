namespace Common.Geom
{
    /// <summary>
    /// A vertex of TConvexStarPolygon2D with its angle around the polygon centre, in [-π, π].
    /// </summary>
    public struct TAngleAndPoint
    {
        public readonly float Angle;
        public readonly TVector2D_F Point;

        public TAngleAndPoint(float angle, TVector2D_F point)
        {
            Angle = angle;
            Point = point;
        }
    }
}
