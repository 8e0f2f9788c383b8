/*
 * Polls a predicate on the context unit every 0.2 to 0.4 seconds in the AI phase. It kills the
 * command's runtime once the predicate returns true.
 */
using System;
using Common.RealTime;
using Common.CommandBase;
using Common.World;
using Common.Unit;

namespace Common.CommandIA
{
    public class TCommandWaitCondition : TCommandWithTimer<TKillable>
    {
        /// <summary>
        /// Stop test evaluated on every tick; only the one-argument constructor sets it.
        /// </summary>
        private Func<TUnit, bool> StopIfTrueFunc;

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAI;
        }

        public TCommandWaitCondition() { }

        public TCommandWaitCondition(Func<TUnit, bool> stopIfTrueFunc)
        {
            StopIfTrueFunc = stopIfTrueFunc;
        }

        public override TKillable InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
        {
            return null;
        }

        public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
        {
            if (StopIfTrueFunc(contextGetter.Unit))
            {
                runtimeCmdWithTimer.Kill();
            }
            // The same random delay is returned even on the tick that kills the runtime.
            return 0.2 + 0.2 * TSuper.RandomDoubleBetweenZeroAndOne();
        }
    }
}
