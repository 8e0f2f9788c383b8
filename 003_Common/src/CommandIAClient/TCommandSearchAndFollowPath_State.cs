/*
 * Holds the progress of a search-and-follow-path command and receives the result of a path search
 * through OnPathFound. JobId marks the current request, and results that carry any other id are
 * dropped. The found curve and its flags are written under a lock on this instance. Like the
 * puppet state, it adds the unit to the moving-unit dictionary and removes it when killed. It also
 * keeps a debug string in the unit's debug list that shows the current state, when the state was
 * entered and the attempt count.
 */
namespace Common.CommandIAClient
{
    using System.Threading;
    using Common.Delaunay;
    using Common.Generic;
    using Common.Geom;
    using Common.Service;
    using Common.Unit;

    public class TCommandSearchAndFollowPath_State : TKillable, IOnPathFound
    {
        /// <summary>
        /// Destination used by the last search request.
        /// </summary>
        public TVector2D DestinationLastSearch;
        public TDelaunayCurve FoundCurve;
        public double Step;
        public int JobId;
        public double LimitRadius;
        private int m_NbAttempt;
        private TUnit m_Unit;
        private double m_GameTimeEnterState;
        private ECommandSearchAndFollowPathState m_State;
        /// <summary>
        /// Debug text entry shared with the unit's debug list; it is killed together with this
        /// state.
        /// </summary>
        private TKillableBox<string> m_Debug;
        public bool IsDone;
        public bool IsOriginAndDestinationFound;

        public double GameTimeEnterState =>
            this.m_GameTimeEnterState;

        /// <summary>
        /// The entry time is reset only on a real change, so setting the same state again does not
        /// restart its clock.
        /// </summary>
        public ECommandSearchAndFollowPathState State
        {
            get
            {
                return this.m_State;
            }
            set
            {
                if (value != this.m_State)
                {
                    this.m_State = value;
                    this.m_GameTimeEnterState = this.m_Unit.World.Scheduler.GameTimeInSeconds;
                    this.UpdateDebug();
                }
            }
        }

        public int NbAttempt
        {
            get
            {
                return this.m_NbAttempt;
            }
            set
            {
                if (value != this.m_NbAttempt)
                {
                    this.m_NbAttempt = value;
                    this.UpdateDebug();
                }
            }
        }

        public TCommandSearchAndFollowPath_State(TUnit unit)
        {
            this.m_Unit = unit;
            this.m_State = ECommandSearchAndFollowPathState.Nothing;
            // m_State is set directly, so this initial value goes through no setter.
            this.m_GameTimeEnterState = this.m_Unit.World.Scheduler.GameTimeInSeconds;
            this.m_Debug = new TKillableBox<string>(this.m_State.ToString());
            unit.UnitClientData.DebugList.Add(this.m_Debug);
            this.JobId = 0;
            this.Step = 0.0;
            this.LimitRadius = 0.0;
            // The value equals the default 0, so the setter does not run UpdateDebug and the debug
            // text stays the bare state name.
            this.NbAttempt = 0;
            this.FoundCurve = null;
            this.IsDone = false;
            this.IsOriginAndDestinationFound = false;
            this.m_Unit.World.WorldClientData.MovingUnitManager.CurrentlyMovingUnitDico[this.m_Unit] = this.m_Unit;
        }

        private void UpdateDebug()
        {
            // Example: state Nothing entered at 12.5 s with no attempts gives "Nothing 12.500 0".
            this.m_Debug.Item = this.m_State.ToString() + " " + this.m_GameTimeEnterState.ToString("F3") + " " + this.m_NbAttempt;
        }

        public void OnPathFound(int jobId, TDelaunayCurve curve, bool originAndDestinationFound)
        {
            // The id is compared before the lock is taken; results for a superseded job never
            // touch the state.
            if (jobId == this.JobId)
            {
                object syncRoot;
                // Equivalent to lock(this); the three fields are set together under the monitor.
                Monitor.Enter(syncRoot = this);
                try
                {
                    this.FoundCurve = curve;
                    this.IsDone = true;
                    this.IsOriginAndDestinationFound = originAndDestinationFound;
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        protected override void OnKilled()
        {
            // The debug entry is killed before the base teardown so it leaves the unit's debug
            // display with this state.
            this.m_Debug.Kill();
            base.OnKilled();
            // Removal from the moving-unit dictionary is skipped when the unit has already been
            // killed.
            if (!this.m_Unit.Killed)
            {
                this.m_Unit.World.WorldClientData.MovingUnitManager.CurrentlyMovingUnitDico.Remove(this.m_Unit);
            }
        }
    }
}
