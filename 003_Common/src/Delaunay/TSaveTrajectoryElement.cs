/*
 * Base for saved trajectory pieces. Load receives the preceding saved element so that a piece can
 * be rebuilt relative to it.
 */
namespace Common.Delaunay
{
    public abstract class TSaveTrajectoryElement : TSuper
    {
        public TSaveTrajectoryElement()
        { }

        public abstract TTrajectoryElement Load(TSaveTrajectoryElement previous);
    }
}
