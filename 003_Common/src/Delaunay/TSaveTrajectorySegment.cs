/*
 * Saved straight segment with begin, end and a reverse flag. Load rebuilds a TTrajectorySegment,
 * taking the begin point from the previous segment's End when IsBeginSameAsEndOfPrevious is set.
 */
namespace Common.Delaunay
{
    public class TSaveTrajectorySegment : TSaveTrajectoryElement
    {
        [ODX.ODX]
        public Common.Geom.TVector2D Begin;
        [ODX.ODX]
        public bool IsBeginSameAsEndOfPrevious;
        [ODX.ODX]
        public Common.Geom.TVector2D End;
        [ODX.ODX]
        public bool IsReverse;

        public TSaveTrajectorySegment()
        { }

        public override TTrajectoryElement Load(TSaveTrajectoryElement previous)
        {
            TTrajectorySegment result;
            // With the flag set, previous must be a TSaveTrajectorySegment: null or another
            // element type makes the as cast give null and the End access throw. The stored Begin
            // is then ignored.
            if (IsBeginSameAsEndOfPrevious)
            {
                result = new TTrajectorySegment((previous as TSaveTrajectorySegment).End, End, IsReverse);
            }
            else
            {
                result = new TTrajectorySegment(Begin, End, IsReverse);
            }
            return result;
        }
    }
}
