/*
 * Applies one shot's damage to a target unit and, when a splash is set, to each unit the splash
 * query returns around the target position. When a hit kills, it also hands out experience,
 * statistics and achievement events. ExecuteAtomic rolls the critical test once and passes that
 * result to HitUnit for the direct hit and for every splash hit. HitUnit turns the base damage
 * into an integer in a fixed order (random spread, friendly-fire cap, critical tripling, then
 * shooter-level scaling) before the unit type applies it. AddXPIfTargetKilled_IFP is public and
 * static, so it can be called without a damage command instance.
 */
using System;
using System.Linq;
using Common.World;
using Common.Unit;
using Common.Avatar;
using Common.Helper;
using Common.Generic;
using Common.RealTime;
using Common.Geom;

namespace Common.CommandIA
{
    public class TCommandDamage : Common.CommandBase.TCommandAtomic, IOnKillableElementKilled
    {
        /// <summary>
        /// Base damage, never zero because the constructor turns zero into 1. A negative value
        /// keeps its sign through HitUnit and also turns off the friendly-fire cap.
        /// </summary>
        private double m_Damage;
        private double m_DamagePercentRandom; // between 0 and 100, randomly added from -m_DamagePercentRandom to +m_DamagePercentRandom
        /// <summary>
        /// Passed unchanged to ApplyDamageFrom on every hit of this command. It plays no part in
        /// the critical roll or the damage spread.
        /// </summary>
        private readonly int RandomIntBetweenZeroAnd99;
        private double m_PercentCritical; // between 0 and 100
        private TWeaponSplash m_WeaponSplash;
        /// <summary>
        /// Point the splash is centred on. It is refreshed from the target when the target is alive
        /// at execution, and set to the target's last position when the target is killed.
        /// </summary>
        private TVector2D m_TargetPosition;
        /// <summary>
        /// This command registers itself as the listener of this reference, so
        /// OnKillableElementKilled runs when the target dies.
        /// </summary>
        private TKillableRefWithEvent<TUnit> m_TargetUnitRef;
        /// <summary>
        /// Captured at construction, so kills are still credited to the shooter's people after the
        /// shooter reference yields null.
        /// </summary>
        private TPeople m_ShooterPeople;
        private TKillableRef<TUnit> m_ShooterUnitRef;
        private TWeapon m_WeaponOrNull;

        /// <summary>
        /// Optional hook that scales kill XP for avatar shooters; the product is truncated to int.
        /// Null means no scaling.
        /// </summary>
        public static Func<TUnit, double> XPBonusFuncOrNull;

        /// <summary>
        /// Optional hook that returns extra critical percentage points, added to m_PercentCritical.
        /// It is only called while the shooter reference yields a unit.
        /// </summary>
        public static Func<TUnit, double> CriticalBonusFuncOrNull;

        public TCommandDamage(TWeapon weaponOrNull, TUnit shooterUnit, TUnit targetUnitOrNull, TVector2D targetPosition, double damage, double damagePercentRandom, double percentCritical, TWeaponSplash weaponSplash, int randomIntBetweenZeroAnd99)
        {
            // Zero is bumped to 1 so m_Damage is never zero and HitUnit's sign test always picks a
            // direction.
            if (damage == 0)
                damage = 1;
            m_WeaponOrNull = weaponOrNull;
            m_PercentCritical = percentCritical;
            m_ShooterUnitRef = new TKillableRef<TUnit>();
            m_ShooterUnitRef.Set(shooterUnit);
            // shooterUnit must not be null, because its People is read here.
            m_ShooterPeople = shooterUnit.People;
            m_Damage = damage;
            m_DamagePercentRandom = damagePercentRandom;
            m_WeaponSplash = weaponSplash;
            m_TargetUnitRef = new TKillableRefWithEvent<TUnit>(this);
            m_TargetUnitRef.Set(targetUnitOrNull);
            m_TargetPosition = targetPosition;
            RandomIntBetweenZeroAnd99 = randomIntBetweenZeroAnd99;
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            bool isCritical = false;
            // The roll happens once per command, so the direct target and all splash victims share
            // the same critical outcome. Example: m_PercentCritical 10 plus a bonus of 5 makes any
            // dice below 15 critical.
            if (m_PercentCritical > 0)
            {
                // we want a random number between 0 and 100
                var dice = TSuper.RandomDoubleBetweenZeroAndOne() * 100;
                double bonus = 0;
                if (CriticalBonusFuncOrNull != null && m_ShooterUnitRef.Get() != null)
                {
                    bonus = CriticalBonusFuncOrNull(m_ShooterUnitRef.Get());
                }
                isCritical = (dice < m_PercentCritical + bonus);
                contextGetter.World.Log(1, () => "IsCritical test: " + dice + "/" + (m_PercentCritical + bonus) + "=>" + isCritical);
            }

            // Only a living target gets the direct hit, which may be avoided with agility. Its
            // current position replaces the stored one, so the splash centres on where the target
            // is now.
            if (m_TargetUnitRef.Get() != null)
            {
                m_TargetPosition = m_TargetUnitRef.Get().Position2D;
                HitUnit(m_TargetUnitRef.Get(), true, isCritical);
            }

            if (m_WeaponSplash != null)
            {
                // The ground effect is only requested through a living shooter's unit type.
                // Without a shooter the splash still deals damage, but no effect is set.
                if (m_ShooterUnitRef.Get() != null && m_WeaponSplash.FXOnGround != TFXOnGround.ENone)
                {
                    m_ShooterUnitRef.Get().UnitType.SetFreeValue(m_ShooterUnitRef.Get(), new TFreeValueFXOnGround(m_TargetPosition, m_WeaponSplash.FXOnGround));
                }

                // Every unit in this list is hit with agility avoidance turned off, unlike the
                // direct hit.
                TList<TUnit> listOfUnitHit = m_WeaponSplash.RetrieveSortedHitUnitList(contextGetter.World, m_TargetUnitRef.Get(), m_TargetPosition, m_ShooterPeople, null);
                for (int i = 0; i < listOfUnitHit.Count; i++)
                {
                    TUnit unitAutoTarget = listOfUnitHit[i];
                    HitUnit(unitAutoTarget, false, isCritical);
                }
            }
        }

        #region IOnKillableElementKilled Members

        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            // Keeps the dead target's last position so the splash still lands where it died. The
            // listener is only registered on a TUnit reference, so the cast yields a unit.
            m_TargetPosition = (killable as TUnit).Position2D;
        }

        #endregion

        private void HitUnit(TUnit targetUnit, bool canBeAvoidedWithAgility, bool isCritical)
        {
            // Spread: the factor runs from (100 - r)% to (100 + r)% of m_Damage before rounding.
            // Example: m_Damage 20, r 10 and a random 0.75 give (100 - 10 + 15) / 100 = 1.05, so
            // 21. Math.Round sends halves to the even neighbour, so 20.5 becomes 20.
            var damage = Convert.ToInt32(Math.Round(m_Damage * ((100.0 - m_DamagePercentRandom + m_DamagePercentRandom * (TSuper.RandomDoubleBetweenZeroAndOne()) * 2) / 100.0)));
            // Small damage can round to zero. It is forced to 1 or -1, following the sign of
            // m_Damage, so each hit still changes something.
            if (damage == 0)
            {
                if (m_Damage > 0)
                    damage = 1;
                else
                    damage = -1;
            }

            // Read before the damage is applied, so it reflects the target as it was before this
            // hit.
            var xp = targetUnit.UnitType.RetrieveXP(targetUnit);
            // A hit counts as friendly only with a living shooter of the same people and
            // non-negative base damage. Negative amounts on allies therefore go through uncapped.
            var isFriendly = (m_ShooterUnitRef.Get() != null) && (targetUnit.People == m_ShooterUnitRef.Get().People) && (m_Damage >= 0);
            if (isFriendly)
            {
                // Friendly hits deal at most 1, give no kill XP and cannot be critical.
                if (damage > 1)
                {
                    damage = 1;
                }
                xp = 0;
                isCritical = false;
            }
            if (isCritical)
            {
                // Tripling comes after the friendly cap and only applies to positive damage.
                // Example: 21 becomes 63.
                if (damage > 0)
                {
                    damage *= 3;
                    targetUnit.World.Log(1, () => "Critical Damage");
                }
            }
            // Every hit cancels any mez on the target, including splash and friendly hits.
            THelperRootMez.CancelMez_IFP(targetUnit);
            targetUnit.World.Log(1, () => " ");
            if (m_ShooterUnitRef.Get() != null)
            {
                targetUnit.World.Log(1, () => damage + " damage to be applied to " + targetUnit.Log() + " from " + m_ShooterUnitRef.Get().Log());
            }
            else
            {
                targetUnit.World.Log(1, () => damage + " damage to be applied to " + targetUnit.Log() + " from unknown unit");
            }
            // bonus de dégat pour le calcul en PV
            if (m_ShooterUnitRef.Get() != null)
            {
                // Cas d'un Ennemi
                if (!m_ShooterUnitRef.Get().UnitType.IsAvatar())
                {
                    // Only non-avatar shooters are scaled, using the world tuning for their level;
                    // levels other than 1, 2 and 3 keep the damage unchanged. Example: 63 with a
                    // multiplier of 1.5 gives 94.5, floored to 94. Negative damage floors away
                    // from zero.
                    if (damage != 0)
                    {
                        switch (THelperLevel.GetLevel(m_ShooterUnitRef.Get()))
                        {
                            case 1:
                                damage =
                                    (int)
                                    Math.Floor((damage*
                                                m_ShooterUnitRef.Get().World.Tuning.DamageDoneMultiplicator.Level1));
                                targetUnit.World.Log(1, () => "damage increased to " + damage + " because of Unit Level 1");
                                break;
                            case 2:
                                damage =
                                    (int)
                                    Math.Floor((damage*
                                                m_ShooterUnitRef.Get().World.Tuning.DamageDoneMultiplicator.Level2));
                                targetUnit.World.Log(1, () => "damage increased to " + damage + " because of Unit Level 2");
                                break;
                            case 3:
                                damage =
                                    (int)
                                    Math.Floor((damage*
                                                m_ShooterUnitRef.Get().World.Tuning.DamageDoneMultiplicator.Level3));
                                targetUnit.World.Log(1, () => "damage increased to " + damage + " because of Unit Level 3");
                                break;
                        }
                    }

                }
            }
            int effectivePV;
            // Critical is reported only for positive damage. A zero in effectivePV blocks the
            // weapon XP below.
            targetUnit.UnitType.ApplyDamageFrom(targetUnit, damage, isCritical && damage > 0, m_ShooterUnitRef.Get(), m_WeaponOrNull, m_ShooterPeople, RandomIntBetweenZeroAnd99, canBeAvoidedWithAgility,out effectivePV);

            // Weapon XP is earned on each non-friendly hit with a nonzero effectivePV, by an
            // avatar shooter whose weapon has an XP category.
            if (m_ShooterUnitRef.Get() != null
                && m_ShooterUnitRef.Get().UnitType.IsAvatar()
                && effectivePV != 0
                && m_WeaponOrNull != null
                && m_WeaponOrNull.XPCategory != null
                && !isFriendly)
            {
                TCaracteristics avatarCharacteristics = THelperAvatar.GetCaracteristics(m_ShooterUnitRef.Get());
                // The category value is read before and after the increment; only a change
                // triggers the weapon level-up achievement.
                int weaponXPBeforeIncrement = m_WeaponOrNull.XPCategory.GetXP(avatarCharacteristics);

                THelperAvatar.IncWeaponXP(m_ShooterUnitRef.Get(), m_WeaponOrNull.XPCategory);

                int weaponXPAfterIncrement = m_WeaponOrNull.XPCategory.GetXP(THelperAvatar.GetCaracteristics(m_ShooterUnitRef.Get()));
                m_ShooterUnitRef.Get().UnitType.OnWeaponXPWon(m_ShooterUnitRef.Get());
                if (m_ShooterUnitRef.Get().People.AchievementUserData != null && weaponXPAfterIncrement != weaponXPBeforeIncrement)
                {
                    m_ShooterUnitRef.Get().People.World.AchievementEngine.OnAvatarWeaponLevelUp(m_ShooterUnitRef.Get().People.AchievementUserData, m_WeaponOrNull.XPCategory, weaponXPAfterIncrement);
                }
            }
            // Kill bookkeeping uses the captured shooter people, so it still runs when the shooter
            // reference is empty. The statistics object is created on the first recorded kill.
            if (targetUnit.Killed)
            {
                if (m_ShooterPeople.World.Statistics == null)
                {
                    m_ShooterPeople.World.Statistics = new TStatistics();
                }
                m_ShooterPeople.World.Statistics.AddKilledUnit(m_ShooterPeople, targetUnit.UnitType);
                if (m_ShooterPeople.AchievementUserData != null)
                {
                    m_ShooterPeople.World.AchievementEngine.OnUnitKilled(m_ShooterPeople.AchievementUserData, targetUnit, m_WeaponOrNull);
                }
                // The EnemyKilled value and the XP need the shooter unit itself, so both are
                // skipped when the reference is empty.
                if (m_ShooterUnitRef.Get() != null)
                {
                    m_ShooterUnitRef.Get().UnitType.SetFreeValue(m_ShooterUnitRef.Get(), new TFreeValueEnemyKilled());
                    AddXPIfTargetKilled_IFP(m_ShooterUnitRef.Get(), xp, targetUnit);
                }
            }
        }

        /// <summary>
        /// Kill reward for a shooter. A non-avatar with positive XP first tries to raise its own
        /// level. If it is following another unit, the reward then passes to that unit, and only an
        /// avatar at the end of this chain receives XP points.
        /// </summary>
        public static void AddXPIfTargetKilled_IFP(TUnit shooterUnit, int xp, TUnit targetUnitKilled)
        {
            if (!shooterUnit.UnitType.IsAvatar())
            {
                // on essaie de le monter de niveau après avoir gagné l'xp
                if (xp > 0)
                {
                    THelperLevel.TryToRaiseLevel(shooterUnit);
                }
            }

            // Si c'est une unité qui suit une autre unité (qui est tué)
            // on donne l'expérience à l'unité qu'elle suis.
            if (!shooterUnit.UnitType.IsAvatar())
            {
                if (shooterUnit.FirstOrder != null && shooterUnit.FirstOrder.OrderType == TAIConst.OrderFollowUnit)
                {
                    // The follow order must be a TOrderWithUnit. The followed unit replaces the
                    // shooter for the avatar check below.
                    shooterUnit = (shooterUnit.FirstOrder as TOrderWithUnit).UnitValue;
                }
            }
            if (shooterUnit.UnitType.IsAvatar())
            {
                if (xp > 0)
                {
                    // si on a un niveau de difficulté
                    // => on booste les PV en fonction
                    if (XPBonusFuncOrNull != null)
                    {
                        double bonus = XPBonusFuncOrNull(shooterUnit);
                        // Truncated toward zero. Example: 10 XP with a 1.25 bonus gives 12, while
                        // a bonus below 0.1 turns 10 into 0, which the next check catches.
                        xp = (int)(xp * bonus);
                    }
                    if (xp > 0)
                    {
                        // Comparing the level before and after adding XP tells whether this kill
                        // caused a level-up, and that flag is passed to OnXPWon.
                        int levelBeforeIncrement = THelperAvatar.GetLevel(shooterUnit);

                        // incrémentation
                        THelperAvatar.SetAvatarXP(shooterUnit, THelperAvatar.GetAvatarXP(shooterUnit) + xp);

                        int levelAfterIncrement = THelperAvatar.GetLevel(shooterUnit);
                        shooterUnit.UnitType.OnXPWon(shooterUnit, xp, levelAfterIncrement != levelBeforeIncrement, targetUnitKilled);

                        if (levelAfterIncrement != levelBeforeIncrement)
                        {
                            if (shooterUnit.People.AchievementUserData != null)
                            {
                                shooterUnit.People.World.AchievementEngine.OnAvatarLevelUp(shooterUnit.People.AchievementUserData, levelAfterIncrement);
                            }

                            shooterUnit.UnitType.SetFreeValue(shooterUnit, new TFreeValueLevelUp(null, levelAfterIncrement));

                            // On level-up, PV and mana are refilled by adding the missing amount.
                            // Example: PV max 120 and PV 45 add 75.
                            THelperPV.AddOrRemovePV(shooterUnit, THelperPV.GetPVMax(shooterUnit) - THelperPV.GetPV(shooterUnit), shooterUnit.People, false); // on aura aussi les bonus des organes da façon correcte
                            THelperMana.AddOrRemoveMana(shooterUnit, THelperMana.GetManaMax(shooterUnit) - THelperMana.GetMana(shooterUnit));
                        }
                    }
                }
            }
            
        }
    }
}
