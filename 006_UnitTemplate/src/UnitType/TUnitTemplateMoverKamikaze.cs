/*
 * Defines a kamikaze mover unit type and the brain that drives it. Init registers shared
 * properties and ten state types, each built by its own builder; the suicide state takes its
 * duration from the SuicideFX time interval and its damage from the data. GetWeapon builds a melee
 * weapon from the same data, and that weapon is used for scanner targeting, shoot checks and XP
 * category. Each time the brain thinks, LaunchThink gathers the best enemies, falls back to an
 * alarm point, and then picks a state and parameter from puppet, mesmerize and the first order's
 * type. Two scanner-change callbacks tell the attacking move states when to think again.
 */
using System;
using Common;
using Common.Unit;
using Common.Generic;
using Common.Helper;
using Common.ODX;
using Common.Geom;
using Common.CommandBase;
using Message.Interface;
using Message.Ressource;
using UnitTemplate.StateType;
using UnitTemplate.Common;

namespace UnitTemplate.UnitType
{
    /// <summary>
    /// The generic argument ties UnitTemplateData to the kamikaze data type that Init, GetWeapon
    /// and the brain read.
    /// </summary>
    public class TUnitTemplateMoverKamikaze : TUnitTemplateMoverBase<TUnitTemplateDataMoverKamikaze>
    {
        //state
        TStateType m_StateDoNothing;
        /// <summary>
        /// Each state field is null until Init runs. The brain returns these exact instances, and
        /// DoLifeRecovery and the callbacks compare against them by reference.
        /// </summary>
        public TStateType StateDoNothing
        {
            get
            {
                return m_StateDoNothing;
            }
        }

        TStateType m_StateMove;
        public TStateType StateMove
        {
            get
            {
                return m_StateMove;
            }
        }

        TStateType m_StateMoveAndAttack;
        public TStateType StateMoveAndAttack
        {
            get
            {
                return m_StateMoveAndAttack;
            }
        }

        TStateType m_StateMoveToAttack;
        public TStateType StateMoveToAttack
        {
            get
            {
                return m_StateMoveToAttack;
            }
        }

        TStateType m_StateSuicide;
        /// <summary>
        /// Registered under the "/Shoot" database name, and it is the only state added with a final
        /// AddState argument of true.
        /// </summary>
        public TStateType StateSuicide
        {
            get
            {
                return m_StateSuicide;
            }
        }

        TStateType m_StatePuppet;
        public TStateType StatePuppet
        {
            get
            {
                return m_StatePuppet;
            }
        }

        TStateType m_StateRooted;
        public TStateType StateRooted
        {
            get
            {
                return m_StateRooted;
            }
        }

        TStateType m_StateMesmerized;
        public TStateType StateMesmerized
        {
            get
            {
                return m_StateMesmerized;
            }
        }

        TStateType m_StateSkill;
        public TStateType StateSkill
        {
            get
            {
                return m_StateSkill;
            }
        }

        TStateType m_StateSkillRooted;
        public TStateType StateSkillRooted
        {
            get
            {
                return m_StateSkillRooted;
            }
        }

        /// <summary>
        /// Leaves the data unset; the second constructor passes the data and FX table on to the
        /// base.
        /// </summary>
        public TUnitTemplateMoverKamikaze()
        {
        }

        public TUnitTemplateMoverKamikaze(TUnitTemplateDataMoverKamikaze data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            : base(data, dicoFXToTimeInterval)
        {
        }

        /// <summary>
        /// Kamikaze units have no minimum range, so the out value is always 0. In multiplayer a
        /// ShootRadius smaller than TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER is raised to that minimum.
        /// </summary>
        public override double RetrieveMaxShootRadius(TUnit unit, out double minShootRadiusOrZero)
        {
            minShootRadiusOrZero = 0.0;

            if (unit.World.IsMultiPlayer)
            {
                return Math.Max(UnitTemplateData.ShootRadius, TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER);
            }
            else
            {
                return UnitTemplateData.ShootRadius;
            }
        }

        /// <summary>
        /// The base Init runs first, and the states below rely on UnitTemplateData and
        /// DicoFXToTimeInterval being ready.
        /// </summary>
        public override void Init(IRessourceLoader ressourceLoader)
        {
            base.Init(ressourceLoader);

            TODX odx = TODX.GetSingleton();

            // Create any property that unit type need

                // Create properties that are common
                AddOrReUsePropertyDouble(odx, "/CommonProperty/DateEndInvulnerability", false, "DateEndInvulnerability");
                // Both properties are added or reused under the shared CommonProperty path rather
                // than under this type's root name.
                AddOrReUsePropertyString(odx, "/CommonProperty/VariableString", false, "VariableString");

            // Create any state that unit type need
            m_StateDoNothing = AddState(odx, "Do Nothing", "Z", UnitTemplateData.RootDatabaseName + "/DoNothing", false);
            new TStateTypeBuilderDoNothing(true, true).Build(m_StateDoNothing);

            m_StateMove = AddState(odx, "Move", "M", UnitTemplateData.RootDatabaseName + "/Move", false);
            // Plain Move gets no scanner-change callback, while MoveAndAttack and MoveToAttack
            // each pass one of the methods below with the same ShootRadius.
            new TStateTypeBuilderMove(null, UnitTemplateData.ShootRadius).Build(m_StateMove);

            m_StateMoveAndAttack = AddState(odx, "MoveAndAttack", "MA", UnitTemplateData.RootDatabaseName + "/MoveAndAttack", false);
            new TStateTypeBuilderMove(ShouldThinkIfScannerChange_MoveAndAttack, UnitTemplateData.ShootRadius).Build(m_StateMoveAndAttack);

            m_StateMoveToAttack = AddState(odx, "MoveToAttack", "A", UnitTemplateData.RootDatabaseName + "/MoveToAttack", false);
            new TStateTypeBuilderMove(ShouldThinkIfScannerChange_MoveToAttack, UnitTemplateData.ShootRadius).Build(m_StateMoveToAttack);

            // The suicide state lasts for the MinDuration of the SuicideFX interval, so SuicideFX
            // must have an entry in the FX table.
            m_StateSuicide = AddState(odx, "Shoot", "S", UnitTemplateData.RootDatabaseName + "/Shoot", true);
            new TStateTypeBuilderKamikaze(
                DicoFXToTimeInterval[UnitTemplateData.SuicideFX].MinDuration,
                false,
                UnitTemplateData.Damage,
                UnitTemplateData.DamagePercentRandom,
                UnitTemplateData.Splash).Build(m_StateSuicide);

            m_StatePuppet = AddState(odx, "Puppet", "P", UnitTemplateData.RootDatabaseName + "/Puppet", false);
            new TStateTypeBuilderPuppet().Build(m_StatePuppet);

            m_StateRooted = AddState(odx, "Rooted", "R", UnitTemplateData.RootDatabaseName + "/Rooted", false);
            // Rooted is built exactly like DoNothing, while Mesmerized differs only in its first
            // flag being false.
            new TStateTypeBuilderDoNothing(true, true).Build(m_StateRooted);

            m_StateMesmerized = AddState(odx, "Mesmerized", "Mz", UnitTemplateData.RootDatabaseName + "/Mesmerized", false);
            new TStateTypeBuilderDoNothing(false, true).Build(m_StateMesmerized);

            // Skill and SkillRooted are built identically, and the brain picks between them with a
            // rooted check.
            m_StateSkill = AddState(odx, "Skill", "K", UnitTemplateData.RootDatabaseName + "/Skill", false);
            new TStateTypeBuilderSkill(ressourceLoader).Build(m_StateSkill);

            m_StateSkillRooted = AddState(odx, "SkillRooted", "Kr", UnitTemplateData.RootDatabaseName + "/SkillRooted", false);
            new TStateTypeBuilderSkill(ressourceLoader).Build(m_StateSkillRooted);
        }

        /// <summary>
        /// Life recovers only while idle or in one of the three move states. A null state, or
        /// suicide, puppet, rooted, mesmerized or skill, gives false.
        /// </summary>
        protected override bool DoLifeRecovery(TUnit unit)
        {
            if (unit.State != null)
            {
                if (unit.State.StateType == m_StateDoNothing
                    || unit.State.StateType == m_StateMove
                    || unit.State.StateType == m_StateMoveAndAttack
                    || unit.State.StateType == m_StateMoveToAttack)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Callback for MoveAndAttack. It returns false once the unit is in the suicide state;
        /// otherwise it asks for a new think as soon as the scanner reports any enemy, around or in
        /// scanner, within ReactionRadius.
        /// </summary>
        bool ShouldThinkIfScannerChange_MoveAndAttack(TUnit unit)
        {
            TUnitTemplateMoverKamikaze type = unit.UnitType as TUnitTemplateMoverKamikaze;

            if (unit.State.StateType == type.StateSuicide)
            {
                return false;
            }

            TUnit bestAroundEnemy;
            TUnit bestInScannerEnemy;

            unit.Scanner.BestEnemyTargetFromScanner(
                unit,
                GetWeapon(),
                type.UnitTemplateData.ReactionRadius,
                out bestAroundEnemy,
                out bestInScannerEnemy);

            if (bestAroundEnemy != null
                || bestInScannerEnemy != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Callback for MoveToAttack. When the first order carries a target unit, it asks for a new
        /// think only if the scanner exists and says the weapon can hit that target. With no order,
        /// a unit-less order or another order kind, it returns true.
        /// </summary>
        bool ShouldThinkIfScannerChange_MoveToAttack(TUnit unit)
        {
            TUnitTemplateMoverKamikaze type = unit.UnitType as TUnitTemplateMoverKamikaze;

            if (unit.FirstOrder != null
                && unit.FirstOrder is TOrderWithUnit
                && (unit.FirstOrder as TOrderWithUnit).UnitValue != null)
            {
                TUnit target = (unit.FirstOrder as TOrderWithUnit).UnitValue;

                if (target != null)
                {
                    if (unit.Scanner != null
                     && unit.Scanner.CanShootAt(unit, target, GetWeapon()))
                    {
                        return true;
                    }

                    return false;
                }
                else
                {
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// A new melee weapon is built on every call. Its damage, random percent, splash and radius
        /// match the suicide state's builder, so targeting checks agree with the actual blast.
        /// </summary>
        internal TWeapon GetWeapon()
        {
            return new TWeapon_Melee()
            {
                HitFX = UnitTemplateData.SuicideFX,
                FailFX = TFXConst.DoNothing,
                IsShootNotDirect = false,
                Damage = UnitTemplateData.Damage,
                DamagePercentRandom = UnitTemplateData.DamagePercentRandom,
                Splash = UnitTemplateData.Splash,
                ShootRadius = UnitTemplateData.ShootRadius,
                ImpactLocation = new TWeaponImpactLocationTrajectoryIntersection()
            };
        }

        /// <summary>
        /// The unit is not consulted; the category comes from a freshly built weapon.
        /// </summary>
        protected override TWeaponXPCategory GetWeaponXPCategoryOrNull(TUnit unit)
        {
            return GetWeapon().XPCategory;
        }

        /// <summary>
        /// The brain is only attached here, on the master.
        /// </summary>
        public override void InitOnMaster()
        {
            Brain = new TBrainMoverKamikaze();
        }

        /// <summary>
        /// Adds nine order types to the base list. LaunchThink handles most of them by name;
        /// OrderMoveWithDestination ends in its final branch as a plain destination move.
        /// </summary>
        public override TList<TOrderType> AllowedOrderTypeList()
        {
            TList<TOrderType> list = base.AllowedOrderTypeList();

            list.Add(TAIConst.OrderMoveWithDestination);
            list.Add(TAIConst.OrderMoveAndAttackWithDestination);
            list.Add(TAIConst.OrderAttackUnit);
            list.Add(TAIConst.OrderAttackUnitOnce);
            list.Add(TAIConst.OrderHoldPosition);
            list.Add(TAIConst.OrderGuardPosition);
            list.Add(TAIConst.OrderAttackPosition);
            list.Add(TAIConst.OrderSkill);
            list.Add(TAIConst.OrderFollowUnit);

            return list;
        }

        /// <summary>
        /// Damage is shown as a range. With Damage 100 and DamagePercentRandom 20, the range is
        /// 100×80×0.01 = 80 up to 100×120×0.01 = 120.
        /// </summary>
        public override TDynamicInfo GetDynamicInfo(TUnit unitOrNull)
        {
            // Call base type method to add common infos.
            TDynamicInfo dyn = base.GetDynamicInfo(unitOrNull);

            // Compute and add property-based dynamic information for this unit type.
            TDynamicInfoItem dm = new TDynamicInfoItemMinMax(
                UnitTemplateData.Damage * (100.0 - UnitTemplateData.DamagePercentRandom) * 0.01,
                UnitTemplateData.Damage * (100.0 + UnitTemplateData.DamagePercentRandom) * 0.01);
            dyn.AddItem(TDynamicInfoKeyConst.DamageMelee, dm);

            // Add development based on level_IFN
            AddDynamicInfoForLevel_IFN(unitOrNull, dyn);

            return dyn;
        }
    }

    /// <summary>
    /// Decision logic for kamikaze units; LaunchThink returns the next state and fills its
    /// parameter.
    /// </summary>
    public class TBrainMoverKamikaze : TBrainMoverBase
    {
        public TBrainMoverKamikaze()
        {
        }

        /// <summary>
        /// The scan and alarm lookup always run first, and the state is chosen afterwards, so their
        /// results feed every order branch below.
        /// </summary>
        protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
        {
            TUnitTemplateMoverKamikaze myType = unit.UnitType as TUnitTemplateMoverKamikaze;

            // Runs before FirstOrder is read, so the branches below see the order list after this
            // call.
            KillMoveOrder_IFN(unit);

            // Look in scanner for enemy
            TUnit bestAroundEnemy = null;
            TUnit bestInScannerEnemy = null;
            TVector2D bestAlarmAroundPointOrNull = TVector2D.Null;

            // With no scanner both enemies stay null, which leaves the alarm lookup as the only
            // source of targets.
            if (unit.Scanner != null)
            {
                unit.Scanner.BestEnemyTargetFromScanner(
                    unit,
                    myType.GetWeapon(),
                    myType.UnitTemplateData.ReactionRadius,
                    out bestInScannerEnemy,
                    out bestAroundEnemy);
            }

            // if no enemy, look for alarms
            if (bestInScannerEnemy == null
                && bestAroundEnemy == null
                && unit.NoThinkingAI == false)
            {
                // Consider alarms
                double alarmDistance = CalculateAlarmDistance(unit, myType.UnitTemplateData.ReactionRadius);
                // Alarms are searched only when no enemy was found and the AI may think. The
                // closest alarm point within the computed distance is chosen, taking game time and
                // the time of the last received order into account; when there is none, the value
                // stays TVector2D.Null.
                bestAlarmAroundPointOrNull = unit.People.AlarmPointGIS.GetClosestOrNull(
                    unit.Position2D,
                    alarmDistance,
                    unit.World.Scheduler.GameTimeInSeconds,
                    unit.GameTimeLastReceivedOrder);
            }




            // Is there a puppet
            if (unit.PuppetTrajectory != null)
            {
                // A puppet trajectory takes priority over mesmerize, orders and enemies.
                stateParam = null;
                return myType.StatePuppet;
            }

            if (THelperRootMez.IsMesmerized(unit))
            {
                // Unit mesmerized
                stateParam = null;
                // Mesmerize comes before every order, so a mesmerized unit ignores enemies even
                // when one is in scanner.
                return myType.StateMesmerized;
            }
            else if (unit.FirstOrder == null
                || unit.FirstOrder.OrderType == TAIConst.OrderFollowUnit)
            {
                // With no order or a follow order, the choices run in this order: an enemy in
                // scanner triggers suicide; an enemy around is approached; an alarm point is
                // approached; otherwise the unit idles or follows. StateRooted is passed to each
                // helper too.
                TUnit unitToFollow = null;
                if (unit.FirstOrder != null
                    && unit.FirstOrder.OrderType == TAIConst.OrderFollowUnit)
                {
                    TOrderWithUnit follow = unit.FirstOrder as TOrderWithUnit;
                    // A follow order is read as TOrderWithUnit, and its UnitValue is the unit to
                    // follow.
                    unitToFollow = follow.UnitValue;
                }

                if (bestInScannerEnemy != null)
                {
                    stateParam = new TStateParamUnit(bestInScannerEnemy);
                    return myType.StateSuicide;
                }
                else if (bestAroundEnemy != null)
                {
                    return LaunchThinkGoTo(unit, bestAroundEnemy, myType.StateMoveAndAttack, myType.StateRooted, out stateParam);
                }
                else if (bestAlarmAroundPointOrNull.IsNull() == false)
                {
                    return LaunchThinkGoTo(unit, bestAlarmAroundPointOrNull, myType.StateMoveAndAttack, myType.StateRooted, out stateParam);
                }
                else
                {
                    return LaunchThinkNothingOrFollowUnit(unit, unitToFollow, myType.StateDoNothing, myType.StateMove, myType.StateRooted, out stateParam);
                }
            }
            else if (unit.FirstOrder.OrderType == TAIConst.OrderMoveAndAttackWithDestination
                || unit.FirstOrder.OrderType == TAIConst.OrderGuardPosition)
            {
                // If guard position, check that enemy is not too far from guard position.
                if (unit.FirstOrder.OrderType == TAIConst.OrderGuardPosition
                &&
                    (unit.People.IsPlayer == true
                || THelperPV.GetPVProportion(unit) > 0.5))// Do not disturb IA
                {
                    // The guard filter applies only to player units or to units above half their
                    // PV proportion. A target is dropped when it is both more than
                    // 2×ReactionRadius from the guard point and more than 0.5×ReactionRadius from
                    // the unit. With ReactionRadius 10, an enemy 25 from the guard point and 8
                    // from the unit is dropped; at 4 from the unit it is kept.
                    TVector2D guardPoint = (unit.FirstOrder as TOrderWithDestination).Destination;

                    if (bestAroundEnemy != null)
                        if (THelperGeom.Distance2D(bestAroundEnemy.Position2D, guardPoint) > 2.0 * myType.UnitTemplateData.ReactionRadius
                            && THelperGeom.Distance2D(bestAroundEnemy.Position2D, unit.Position2D) > 0.5 * myType.UnitTemplateData.ReactionRadius)
                        {
                            bestAroundEnemy = null;
                        }

                    if (bestInScannerEnemy != null)
                        if (THelperGeom.Distance2D(bestInScannerEnemy.Position2D, guardPoint) > 2.0 * myType.UnitTemplateData.ReactionRadius
                            && THelperGeom.Distance2D(bestInScannerEnemy.Position2D, unit.Position2D) > 0.5 * myType.UnitTemplateData.ReactionRadius)
                        {
                            bestInScannerEnemy = null;
                        }

                    if (bestAlarmAroundPointOrNull.IsNull() == false
                        && THelperGeom.Distance2D(bestAlarmAroundPointOrNull, guardPoint) > 2.0 * myType.UnitTemplateData.ReactionRadius
                        && THelperGeom.Distance2D(bestAlarmAroundPointOrNull, unit.Position2D) > 0.5 * myType.UnitTemplateData.ReactionRadius)
                    {
                        bestAlarmAroundPointOrNull = TVector2D.Null;
                    }
                }

                // Alarm points are not approached in this branch; when no enemy remains, the unit
                // heads for the order destination.
                if (bestInScannerEnemy != null)
                {
                    stateParam = new TStateParamUnit(bestInScannerEnemy);
                    return myType.StateSuicide;
                }
                else if (bestAroundEnemy != null)
                {
                    return LaunchThinkGoTo(unit, bestAroundEnemy, myType.StateMoveAndAttack, myType.StateRooted, out stateParam);
                }
                else
                {
                    // Both order kinds here are read as TOrderWithDestination. Within 0.2 of the
                    // destination the unit idles; otherwise it moves there ready to attack.
                    TOrderWithDestination order = unit.FirstOrder as TOrderWithDestination;

                    // Is unit close to order destination ?
                    if (THelperGeom.Distance2D(unit.Position2D, order.Destination) < 0.2)
                    {
                        //  => yes, do nothing
                        return LaunchThinkNothing(unit, myType.StateDoNothing, myType.StateRooted, out stateParam);
                    }
                    else
                    {
                        //  => no, go to
                        return LaunchThinkGoTo(unit, order.Destination, myType.StateMoveAndAttack, myType.StateRooted, out stateParam);
                    }
                }
            }
            else if (unit.FirstOrder.OrderType == TAIConst.OrderAttackUnit
                || unit.FirstOrder.OrderType == TAIConst.OrderAttackUnitOnce)
            {
                // The unit blows up only when the scanner says the target is hittable. Otherwise,
                // including when there is no scanner, it closes in using MoveToAttack, whose
                // callback asks for a new think once the target becomes hittable.
                TUnit target = (unit.FirstOrder as TOrderWithUnit).UnitValue;

                if (unit.Scanner != null
                && unit.Scanner.CanShootAt(unit, target, myType.GetWeapon()))
                {
                    stateParam = new TStateParamUnit(target);
                    return myType.StateSuicide;
                }
                else
                {
                    return LaunchThinkGoTo(unit, target, myType.StateMoveToAttack, myType.StateRooted, out stateParam);
                }
            }
            else if (unit.FirstOrder.OrderType == TAIConst.OrderAttackPosition)
            {
                // The unit blows up once it is within Scale×radius of the point; with Scale 2 and
                // radius 0.5, that means closer than 1.0.
                TVector2D p = (unit.FirstOrder as TOrderWithDestination).Destination;

                if (THelperGeom.Distance2D(p, unit.Position2D) < unit.Scale * unit.UnitType.RetrieveRadius())
                {
                    stateParam = new TStateParamPosition(p);
                    return myType.StateSuicide;
                }
                else
                {
                    return LaunchThinkGoTo(unit, p, myType.StateMoveToAttack, myType.StateRooted, out stateParam);
                }
            }
            else if (unit.FirstOrder.OrderType == TAIConst.OrderHoldPosition)
            {
                // Only an enemy in scanner triggers suicide; enemies around and alarms are
                // ignored, so the unit never leaves its spot.
                if (bestInScannerEnemy != null)
                {
                    stateParam = new TStateParamUnit(bestInScannerEnemy);
                    return myType.StateSuicide;
                }
                else
                {
                    return LaunchThinkNothing(unit, myType.StateDoNothing, myType.StateRooted, out stateParam);
                }
            }
            else if (unit.FirstOrder.OrderType == TAIConst.OrderSkill)
            {
                // Get Skill
                TOrderWithAll order = unit.FirstOrder as TOrderWithAll;
                // The order's IntValue is expected to name a skill of this unit type.
                TSkill skill = unit.UnitType.FindSkillOrNull(unit, order.IntValue);

                // For a skill with a specific state, a skill that needs range and is out of range
                // makes the unit walk to its current target position. In range, the skill runs in
                // Skill or SkillRooted depending on the rooted check. A skill without a specific
                // state leaves the unit idle.
                if (skill.StateOfUnit.IsSpecificState)
                {
                    if (skill.TargetType.IsRangeNecessary == true
                        && THelperGeom.Distance2D(unit.Position2D, skill.CurrentTargetPosition(unit, order)) > skill.TargetType.RangeToTarget)
                    {
                        return LaunchThinkGoTo(unit, skill.CurrentTargetPosition(unit, order), myType.StateMoveToAttack, myType.StateRooted, out stateParam);
                    }
                    else
                    {
                        if (THelperRootMez.IsRooted(unit))
                        {
                            stateParam = new TStateParamAll(order.UnitValue, order.IntValue, order.Destination);
                            return myType.StateSkillRooted;
                        }
                        else
                        {
                            stateParam = new TStateParamAll(order.UnitValue, order.IntValue, order.Destination);
                            return myType.StateSkill;
                        }
                    }
                }
                else
                {
                    return LaunchThinkNothing(unit, myType.StateDoNothing, myType.StateRooted, out stateParam);
                }
            }
            else
            {
                // Any other order is read as TOrderWithDestination and followed with the plain
                // Move state, which does not react to scanner changes.
                TOrderWithDestination order = unit.FirstOrder as TOrderWithDestination;
                return LaunchThinkGoTo(unit, order.Destination, myType.StateMove, myType.StateRooted, out stateParam);
            }
        }


    } // fin class
}
