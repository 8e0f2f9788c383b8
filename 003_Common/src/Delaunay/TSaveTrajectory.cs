/*
 * Stores a trajectory's destination, elements, speed, start time and pause state in fields marked
 * ODX.ODX. Load builds a TTrajectory from the destination and then hands it this whole record to
 * restore the rest.
 */
namespace Common.Delaunay
{
    public class TSaveTrajectory : TSuper
    {
        [ODX.ODX]
        public Common.Geom.TVector2D WantedDestination;
        [ODX.ODX]
        public Common.Generic.TList<TSaveTrajectoryElement> ElementList;
        [ODX.ODX]
        public double Speed;
        [ODX.ODX]
        public double TimeBegin;
        [ODX.ODX]
        public bool IsPause;
        [ODX.ODX]
        public double StartPauseTime;

        public TSaveTrajectory()
        { }

        public TTrajectory Load()
        {
            TTrajectory result = new TTrajectory(WantedDestination);
            result.Load(this);
            return result;
        }
    }
}
