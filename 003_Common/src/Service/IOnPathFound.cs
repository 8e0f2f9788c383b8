/*
 * Path search completion callback with the job id, the resulting curve, and whether origin and
 * destination were found.
 */
using Common.Delaunay;
using Common.Unit;
using Common.World;

namespace Common.Service
{
    public interface IOnPathFound
    {
        void OnPathFound(int jobId, TDelaunayCurve curve, bool originAndDestinationFound);
    }
}
