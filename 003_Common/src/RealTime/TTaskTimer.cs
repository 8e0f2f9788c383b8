/*
 * Calls an IOnTimer callback again and again, timing each call under the callback type's name. The
 * callback is told whether this is its first call and returns how long to wait before the next
 * call.
 */
using System;
using Common.RealTime;
using Common.Base;
using Common.World;
using Common.Generic;
using Common.Unit;

namespace Common.RealTime
{
    public interface IOnTimer
    {
        void OnTimer(Boolean firstTimer, out Double nbSecondsBeforeNextCall);
    };

    public class TTaskTimer : TTask
    {
        private IOnTimer m_OnTimer;
        private Boolean m_IsFirstTimerDone;

        public TTaskTimer(TSchedulerPhase schedulerPhase, IOnTimer onTimer)
            : base(schedulerPhase)
        {
            m_OnTimer = onTimer;
            m_IsFirstTimerDone = false;
        }

        protected override void OnRun(Double currentGameTimeInSeconds)
        {
            base.OnRun(currentGameTimeInSeconds);
            TPerf.Start(m_OnTimer.GetType().Name);
            Double nbSecondsBeforeNextCall;

            m_OnTimer.OnTimer(!m_IsFirstTimerDone, out nbSecondsBeforeNextCall);
            TPerf.Stop(m_OnTimer.GetType().Name);
            m_IsFirstTimerDone = true;

            // If the callback killed the task, no further wait is scheduled, so the timer stops.
            if (Killed == false)
            {
                Wait(nbSecondsBeforeNextCall);
            }
        }

        public override string GetDebugInfo()
        {
            String result = base.GetDebugInfo();
            result += Environment.NewLine + m_OnTimer.GetType().Name;
            return result;
        }
    }
}
