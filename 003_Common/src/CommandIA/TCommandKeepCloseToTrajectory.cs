/*
 * Keeps a unit matched to its current trajectory, from the AI scheduler phase, until the unit
 * arrives or dies. The per-run state wraps the unit, and each timer tick calls Adjust. Adjust
 * returns true once the unit is killed or the trajectory adjustment reports arrival, and the
 * command then kills its runtime. Between adjustments it waits a random 0.1 to 0.2 seconds.
 */
using Common.World;
using Common.Unit;
using Common.CommandBase;
using Common.Avatar;
using Common.Helper;
using Common.Generic;
using Common.RealTime;
using Common.Geom;

namespace Common.CommandIA
{
    public class TCommandKeepCloseToTrajectory_State : TKillable
    {
        private TUnit m_Unit;
        public TCommandKeepCloseToTrajectory_State(TUnit unit)
        {
            m_Unit = unit;
        }

        public bool Adjust()
        {
            return m_Unit.Killed || m_Unit.AdjustMatrixWithCurrentTrajectory_IFN_AndReturnTrueIfArrived();
        }

        protected override void OnKilled()
        {
            // A last adjustment runs when the state is killed, so the unit is brought onto its
            // trajectory one final time.
            Adjust();
            base.OnKilled();
        }
    }

    public class TCommandKeepCloseToTrajectory : Common.CommandBase.TCommandWithTimer<TCommandKeepCloseToTrajectory_State>
    {
        public TCommandKeepCloseToTrajectory()
        {            
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAI;
        }

        public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandKeepCloseToTrajectory_State> runtimeCmdWithTimer)
        {
            if (isFirstTimer)
            {
                // The first tick only waits a frame; adjusting starts on the next tick.
                return WAIT_ONE_FRAME;
            }
            bool arrived = runtimeCmdWithTimer.UserData.Adjust();
            if (arrived)
            {
                runtimeCmdWithTimer.Kill();
                return WAIT_INFINITE;
            }
            return 0.1 + TSuper.RandomDoubleBetweenZeroAndOne() * 0.1;
        }

        public override TCommandKeepCloseToTrajectory_State InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandKeepCloseToTrajectory_State> runtimeCmdWithTimer)
        {
            return new TCommandKeepCloseToTrajectory_State(contextGetter.Unit);
        }
    }
}
