/*
 * Holds one path-search request: the job id, destination, limit radius, attempt count and result
 * callback, all fixed at construction. IsCancelled is the only field that stays settable.
 */
using Common.Geom;
using Common.Unit;

namespace Common.Service
{
    public class TSearchPathJob : TSuper
    {
        #region Variables

        public readonly int JobId;
        TKillableRef<TUnit> m_UnitRef;
        public readonly TVector2D Destination;
        public readonly double LimitRadius;
        public readonly IOnPathFound OnPathFound;
        public bool IsCancelled;
        public readonly int NbAttempt;

        #endregion

        #region Properties

        /// <summary>
        /// Reads through the killable reference on each access instead of holding the unit
        /// directly.
        /// </summary>
        public TUnit Unit { get { return m_UnitRef.Get(); } }

        #endregion

        #region Constructors

        public TSearchPathJob(int jobId, TUnit unit, TVector2D destination, double limitRadius, int nbAttempt, IOnPathFound onPathFound)
        {
            JobId = jobId;
            m_UnitRef = new TKillableRef<TUnit>();
            m_UnitRef.Set(unit);
            Destination = destination;
            LimitRadius = limitRadius;
            OnPathFound = onPathFound;
            NbAttempt = nbAttempt;
            IsCancelled = false;
        }

        #endregion
    }
}
