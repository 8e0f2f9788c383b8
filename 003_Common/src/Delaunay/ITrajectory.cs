/*
 * Time-parameterized path: given the current time it reports remaining length and time, computes
 * position, orientation and whether it has finished, and saves itself as a TSaveTrajectory.
 */
using Common.Geom;

namespace Common.Delaunay
{
    public interface ITrajectory
    {
        double Length
        {
            get;
        }

        double RemainingLength(double currentTime);

        double RemainingTime(double currentTime);

        void CalculatePosition(double currentTime, bool updateMinimalDistanceDone, out TVector2D position, out TVector2D orientation, out bool isFinished);

        TSaveTrajectory Save();
    }
}
