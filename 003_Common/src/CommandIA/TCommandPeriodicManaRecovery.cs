/*
 * Restores mana on a timer in the AI phase for units that have mana. It batches like the PV
 * recovery: at least one mana per tick, with ticks at least one second apart. The base rate is a
 * percentage of max mana per minute, replaced by 60 for avatars that have characteristics. That
 * rate is multiplied by an optional static hook, which is told the unit's weapon XP category, and
 * for avatars by the equipment multiplier. Units without mana, and rates that are not positive,
 * are rechecked every second.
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
    public class TCommandPeriodicManaRecovery : TCommandWithTimer<TKillable>
    {
        private int m_ManaPointRecoveryPercentPerMinute;
        private Func<TUnit, bool> m_FilterDoItOrNull;
        /// <summary>
        /// Optional multiplier hook that receives the unit and its weapon XP category, which may be
        /// null.
        /// </summary>
        public static Func<TUnit, TWeaponXPCategory, double> ManaRecoveryAdditionalBonusFuncOrNull;

        /// <summary>
        /// Base rate of zero. A non-avatar built this way recovers nothing, because every
        /// multiplier applies to zero; only the avatar override gives a rate.
        /// </summary>
        public TCommandPeriodicManaRecovery(Func<TUnit, bool> filterDoItOrNull)
        {
            m_FilterDoItOrNull = filterDoItOrNull;
            m_ManaPointRecoveryPercentPerMinute = 0;
        }

        public TCommandPeriodicManaRecovery(int manaPointRecoveryPercentPerMinute,Func<TUnit, bool> filterDoItOrNull)
        {
            m_FilterDoItOrNull = filterDoItOrNull;
            m_ManaPointRecoveryPercentPerMinute = manaPointRecoveryPercentPerMinute;
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAI;
        }

        public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
        {
            if (THelperMana.HasMana(contextGetter.Unit))
            {
                int maxMana = THelperMana.GetManaMax(contextGetter.Unit);
                int actualMana = THelperMana.GetMana(contextGetter.Unit);

                double manaPointRecoveryPercentPerMinute = m_ManaPointRecoveryPercentPerMinute;
                // pour les avatars, on va cherche la valeur dans le TCaracteristiques
                if (contextGetter.Unit.UnitType.IsAvatar())
                {
                    TCaracteristics caracteristics = THelperAvatar.GetCaracteristics(contextGetter.Unit);
                    TEquipment equipment = THelperAvatar.GetEquipment(contextGetter.Unit);
                    var avatarType = contextGetter.Unit.UnitType;
                    if (caracteristics != null)
                    {
                        // Avatars with characteristics ignore the constructor rate. 60% per minute
                        // refills a full bar in 100 seconds before multipliers.
                        manaPointRecoveryPercentPerMinute = 60.0;
                    }
                }


                // Example: 60% per minute with 50 max mana gives 0.5 mana per second, so the
                // batching below adds 1 mana and waits 2 s.
                double fracOfManaPointRecoveredPerSec = manaPointRecoveryPercentPerMinute * 0.01 * maxMana / 60.0;
                // on rajoute un bonus si la caractéristique genie est décorée
                if (ManaRecoveryAdditionalBonusFuncOrNull != null)
                {
                    // on recupere la catégorie de l'arme, s'il y en a une elle même
                    TWeaponXPCategory category = null;
                    // The category is looked up for non-avatars, and for avatars only when they
                    // have equipment, and only if the unit type implements IGetWeapon; otherwise
                    // the hook gets null. GetWeapon must return a weapon here, because its
                    // XPCategory is read directly.
                    if (!contextGetter.Unit.UnitType.IsAvatar() || THelperAvatar.GetEquipment(contextGetter.Unit) != null)
                    {
                        if (contextGetter.Unit.UnitType is IGetWeapon)
                        {
                            category = (contextGetter.Unit.UnitType as IGetWeapon).GetWeapon(contextGetter.Unit).XPCategory;
                        }
                    }
                    fracOfManaPointRecoveredPerSec *= ManaRecoveryAdditionalBonusFuncOrNull(contextGetter.Unit, category);
                }
                // on rajoute un bonus si les artefacts le permettent
                if (contextGetter.Unit.UnitType.IsAvatar())
                {
                    TEquipment equipment = THelperAvatar.GetEquipment(contextGetter.Unit);
                    if (equipment != null)
                    {
                        fracOfManaPointRecoveredPerSec *= equipment.BonusManaRecoveryMultiplicator(THelperAvatar.GetArtifactById);
                    }
                }
                // A non-positive or NaN rate skips recovery for this tick.
                if (fracOfManaPointRecoveredPerSec > 0)
                {
                    // on incrémente les temps d'attente
                    double secondToWaitToRecoveryOnePM = (1 / fracOfManaPointRecoveredPerSec);
                    int ManaToAdd = 1;
                    double waitingTime = secondToWaitToRecoveryOnePM;
                    // Example: 2 mana per second gives 0.5 s per point, so the loop ends with 2
                    // mana and a 1.0 s wait.
                    while (waitingTime < 1)
                    {
                        ManaToAdd += 1;
                        waitingTime += secondToWaitToRecoveryOnePM;
                    }
                    // The filter only blocks the mana gain. The timing is still returned, so the
                    // timer keeps running.
                    if (m_FilterDoItOrNull == null || m_FilterDoItOrNull(contextGetter.Unit))
                    {
                        THelperMana.AddOrRemoveMana(contextGetter.Unit, ManaToAdd);
                    }
                    return waitingTime;
                }
                else
                {
                    return 1.0; // on revérifie itérativement si le bonus de récupération.
                }
            }
            else
            {
                return 1.0; // on revérifie itérativement si le bonus de récupération.
            }

        }

        public override TKillable InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
        {
            return null;
        }
    }
}
