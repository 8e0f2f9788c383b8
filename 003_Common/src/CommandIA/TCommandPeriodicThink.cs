/*
 * Re-runs a unit's brain on a timer in the AI phase while the state it picks matches the unit's
 * current state. The command kills itself and stops rescheduling if Think returns a different
 * state type, or a parameter whose presence differs, or one that reports itself different enough.
 * Otherwise it waits 80–100% of one of two maximum periods. It uses the with-target period when
 * the current state parameter has a target unit or the unit is an avatar, and the other period
 * otherwise.
 */
using Common.CommandBase;
using Common.World;
using Common.RealTime;
using Common.Unit;

namespace Common.CommandIA
{
    public class TCommandPeriodicThink : TCommandWithTimer<TKillable>
    {
        private double m_PeriodMaxInSecNoTargetUnit;
        private double m_PeriodMaxInSecWithTargetUnit;

        public TCommandPeriodicThink(double periodMaxInSecNoTargetUnit,double periodMaxInSecWithTargetUnit)
        {
            m_PeriodMaxInSecNoTargetUnit = periodMaxInSecNoTargetUnit;
            m_PeriodMaxInSecWithTargetUnit = periodMaxInSecWithTargetUnit;
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAI;
        }

        public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
        {

            TStateParam stateParam;
            // Think returns the state type the brain wants now and gives its parameter through the
            // out argument.
            var stateType = contextGetter.Unit.UnitType.Brain.Think(contextGetter.Unit, out stateParam);

            // The middle test is true when exactly one of the two parameters is null. As a result,
            // IsDifferentEnoughToRestartState only ever receives a non-null current parameter.
            if (contextGetter.Unit.State.StateType != stateType
                || ((contextGetter.Unit.State.StateParam == null) != (stateParam == null))
                || (stateParam != null && stateParam.IsDifferentEnoughToRestartState(contextGetter.Unit.State.StateParam)))
            {
                // The Killed check keeps the runtime from being killed twice.
                if (!runtimeCmdWithTimer.Killed)
                {
                    runtimeCmdWithTimer.Kill();
                }
                return WAIT_INFINITE;
            }
            else
            {
                double waitDuration;
                if ((contextGetter.Unit.State.StateParam != null && contextGetter.Unit.State.StateParam.TargetUnitOrNull() != null) || contextGetter.Unit.UnitType.IsAvatar())
                {
                    // Example: a 2 s period gives a wait between 1.6 and 2.0 s.
                    waitDuration = m_PeriodMaxInSecWithTargetUnit * (0.8 + TSuper.RandomDoubleBetweenZeroAndOne() * 0.2); // on augmente la probabilité avec un target d'attaque
                }
                else
                {
                    waitDuration = m_PeriodMaxInSecNoTargetUnit * (0.8 + TSuper.RandomDoubleBetweenZeroAndOne() * 0.2);
                    // si c'est un avatar, on augmente le rythme, car le temps entre les deux invocations doit être court pour eviter des bug indesirables (targeting, grenade => en plus il n'y a pas d'allocation de mémoire donc c'est pas grave)
                    if (contextGetter.Unit.UnitType.IsAvatar())
                    {
                        waitDuration *= 0.5;
                    }
                }
                return waitDuration;
            }
        }

        public override TKillable InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
        {
            return null;
        }

    }
}
