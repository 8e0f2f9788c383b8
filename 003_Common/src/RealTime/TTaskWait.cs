/*
 * Waits a fixed number of game seconds and then kills itself. The first run records the start and
 * end times and waits; any later run kills it. The end time, -1 until that first run, tells the
 * two cases apart.
 */
using System;
using Common.World;

namespace Common.RealTime
{
    public class TTaskWait : TTask
    {
        private Double m_TotalNbSecondsToWait;
        private Double m_StartTime;
        private Double m_EndTime;

        #region ProportionDone

        /// <summary>
        /// Fraction of the wait done, capped at 1 but not floored: start 10, end 14 and now 12 give
        /// 0.5.
        /// </summary>
        public double ProportionDone(Double currentGameTimeInSeconds)
        {
            Double result = (currentGameTimeInSeconds - m_StartTime)/(m_EndTime - m_StartTime);

            result = System.Math.Min(result, 1.0);

            return result;
        }

        #endregion

        #region TimeRemaining

        /// <summary>
        /// Remaining wait, never below zero.
        /// </summary>
        public double TimeRemaining(Double currentGameTimeInSeconds)
        {
            // at worst, 0
            return System.Math.Max(m_EndTime - currentGameTimeInSeconds, 0);
        }

        #endregion

        #region TTaskWait

        public TTaskWait(TSchedulerPhase schedulerPhase, Double nbSeconds)
            : base(schedulerPhase)
        {
            m_EndTime = -1;
            m_TotalNbSecondsToWait = nbSeconds;
        }

        protected override void OnRun(Double currentGameTimeInSeconds)
        {
            base.OnRun(currentGameTimeInSeconds);
            // A non-negative end time means the wait was already scheduled, so this run ends the
            // task.
            if(m_EndTime >= 0)
            {
                Kill();
            }
            else
            {
                base.OnRun(currentGameTimeInSeconds);
                // A zero wait records equal start and end times and waits zero, so the task ends
                // on its next run.
                if (m_TotalNbSecondsToWait == 0)
                {
                    m_StartTime = currentGameTimeInSeconds;
                    m_EndTime = currentGameTimeInSeconds;
                    WaitZero();
                }
                else
                {
                    m_StartTime = currentGameTimeInSeconds;
                    m_EndTime = currentGameTimeInSeconds + m_TotalNbSecondsToWait;
                    Wait(m_TotalNbSecondsToWait);
                }
            }
        }

        #endregion
    }
}
