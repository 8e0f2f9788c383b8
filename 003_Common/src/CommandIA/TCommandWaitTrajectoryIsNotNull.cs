/*
 * Polls, in the scheduler's AI phase, until the context unit has a trajectory. InitUserData
 * records the game time at which waiting starts, and each timer tick re-checks after 0.1. Once a
 * trajectory appears, the runtime command is killed. If none appears within LimitWaitingTime, the
 * unit's first order is killed and the tick returns WAIT_INFINITE instead of re-polling.
 */
using Common.CommandBase;
using Common.ODX;
using Common.World;
using Common.RealTime;
using Common.Generic;

namespace Common.CommandIA
{
    public class TCommandWaitTrajectoryIsNotNull : TCommandWithTimer<TCommandWaitTrajectoryIsNotNull_State>
    {
        /// <summary>
        /// Timeout measured in the same units as Scheduler.GameTimeInSeconds, counted from the
        /// StartWaitTime stored in the per-run state.
        /// </summary>
        public double LimitWaitingTime;
        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAI;
        }

        public TCommandWaitTrajectoryIsNotNull()
            : base()
        {
        }

        public override TCommandWaitTrajectoryIsNotNull_State InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandWaitTrajectoryIsNotNull_State> runtimeCmdWithTimer)
        {
            // The start time is taken once, when the user data is created, so every later tick
            // measures elapsed time from the same moment.
            return new TCommandWaitTrajectoryIsNotNull_State() { StartWaitTime = contextGetter.World.Scheduler.GameTimeInSeconds };
        }

        public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandWaitTrajectoryIsNotNull_State> runtimeCmdWithTimer)
        {
            if (contextGetter.Unit.Trajectory != null)
            {
                runtimeCmdWithTimer.Kill();
            }
            else
            {
                // The comparison is strict. With StartWaitTime 10 and LimitWaitingTime 5, a tick
                // at 15.0 keeps polling and a tick at 15.05 times out.
                if ((runtimeCmdWithTimer.UserData.StartWaitTime + LimitWaitingTime) < contextGetter.World.Scheduler.GameTimeInSeconds)
                {
                    if (contextGetter.Unit.FirstOrder != null)
                    {
                        contextGetter.Unit.FirstOrder.Kill();
                    }

                    return WAIT_INFINITE;
                }
            }

            return 0.1;
        }
    }
}
