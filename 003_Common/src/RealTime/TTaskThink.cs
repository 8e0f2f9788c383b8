/*
 * Makes a unit think once in the AI phase: the first run only marks it as started and waits zero
 * seconds, and the next run calls EndStateAndThinkAndStartState and then kills the task.
 */
using System;
using Common.Unit;
using Common.World;

namespace Common.RealTime
{
    public class TTaskThink : TTask
    {
        private TUnit m_UnitCanBeKilled;
        private Boolean m_Started;
        private Boolean m_OnlyIfStateIsNull;

        public TTaskThink(TWorld world, TUnit unit, Boolean onlyIfStateIsNull)
            : base(world.Scheduler.PhaseAI)
        {
            m_OnlyIfStateIsNull = onlyIfStateIsNull;
            m_UnitCanBeKilled = unit;
        }

        protected override void OnRun(Double currentGameTimeInSeconds)
        {
            base.OnRun(currentGameTimeInSeconds);
            if (m_Started == true)
            {
                // Skipped when the unit is dead, or when onlyIfStateIsNull is set and the unit
                // already has a state; the task is killed either way.
                if ((m_UnitCanBeKilled.Killed == false) && ((m_OnlyIfStateIsNull == false) || (m_UnitCanBeKilled.State == null)))
                {
                    m_UnitCanBeKilled.EndStateAndThinkAndStartState();
                }

                this.Kill();
            }
            else
            {
                m_Started = true;
                WaitZero();
            }
        }
    }
}
