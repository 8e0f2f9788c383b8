/*
 * Restores a unit's PV on a timer in the AI scheduler phase, at a rate given as a percentage of
 * max PV per minute. Each tick recomputes the rate from max PV, the optional static bonus hook
 * and, for avatars, the equipment multiplier, so changes take effect on the next tick. It then
 * adds whole PV in batches so ticks are at least one second apart, and returns that batch's
 * duration as the next wait.
 */
using System;
using Common.CommandBase;
using Common.World;
using Common.RealTime;
using Common.Unit;
using Common.Helper;
using Common.Geom;
using Common.Avatar;

namespace Common.CommandIA
{
    public class TCommandPeriodicLifeRecovery : TCommandWithTimer<TKillable>
    {
        private int m_LifePointRecoveryPercentPerMinute;
        /// <summary>
        /// Optional per-unit gate. When it returns false, no PV is added but the timer keeps its
        /// schedule.
        /// </summary>
        private Func<TUnit, bool> m_FilterDoItOrNull;
        /// <summary>
        /// Optional multiplier hook applied to every unit's rate; null means no bonus.
        /// </summary>
        public static Func<TUnit, double> LifeRecoveryAdditionalBonusFuncOrNull;

        public TCommandPeriodicLifeRecovery(int lifePointRecoveryPercentPerMinute,Func<TUnit, bool> filterDoItOrNull)
        {
            m_LifePointRecoveryPercentPerMinute = lifePointRecoveryPercentPerMinute;
            m_FilterDoItOrNull = filterDoItOrNull;
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAI;
        }

        public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
        {
            int maxPV = THelperPV.GetPVMax(contextGetter.Unit);
            int actualPV = THelperPV.GetPV(contextGetter.Unit);

            // Example: 60% per minute with 400 max PV gives 60 × 0.01 × 400 / 60 = 4 PV per
            // second.
            double fracOfLifePointRecoveredPerSec = m_LifePointRecoveryPercentPerMinute * 0.01 * maxPV / 60.0;
            if (LifeRecoveryAdditionalBonusFuncOrNull != null)
            {
                fracOfLifePointRecoveredPerSec *= LifeRecoveryAdditionalBonusFuncOrNull(contextGetter.Unit);
            }
            // on rajoute un bonus si les artefacts le permettent
            if (contextGetter.Unit.UnitType.IsAvatar())
            {
                TEquipment equipment = THelperAvatar.GetEquipment(contextGetter.Unit);
                if (equipment != null)
                {
                    fracOfLifePointRecoveredPerSec *= equipment.BonusLifeRecoveryMultiplicator(THelperAvatar.GetArtifactById);
                }
            }
            // Written as a negated comparison so a NaN rate also takes this branch.
            if (!(fracOfLifePointRecoveredPerSec > 0))
            {
                // Nothing to recover for now: check again after the minimum tick of one second.
                return 1;
            }
            double secondToWaitToRecoveryOnePV = (1 / fracOfLifePointRecoveredPerSec);
            // on incrémente les temps d'attente
            int PVToAdd = 1;
            double waitingTime = secondToWaitToRecoveryOnePV;
            // Batches PV until the wait reaches one second. Example: at 4 PV per second each PV
            // takes 0.25 s, so the loop ends with 4 PV and a 1.0 s wait. At 0.5 PV per second it
            // adds 1 PV and waits 2 s.
            while (waitingTime < 1)
            {
                PVToAdd += 1;
                waitingTime += secondToWaitToRecoveryOnePV;
            }
            if (m_FilterDoItOrNull == null || m_FilterDoItOrNull(contextGetter.Unit))
            {
                THelperPV.AddOrRemovePV(contextGetter.Unit, PVToAdd, contextGetter.Unit.People, false);
            }
            return waitingTime;
        }

        public override TKillable InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
        {
            return null;
        }
    }
}
