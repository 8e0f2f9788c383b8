namespace Common.Geom
{
    /// <summary>
    /// The angular sector at Center between the rays through Begin and through End, on the side
    /// of the smaller angle (a triangle corner, when the three are the corners of a triangle).
    /// </summary>
    public struct TArc2D
    {
        public readonly TVector2D Center;
        public readonly TVector2D Begin;
        public readonly TVector2D End;

        public TArc2D(TVector2D center, TVector2D begin, TVector2D end)
        {
            Center = center;
            Begin = begin;
            End = end;
        }
    }
}
