/*
 * Chooses the next state for a mover-shooter unit each time it thinks, from its first order and
 * what it currently sees. It first calls KillMoveOrder_IFN. It then collects a scanner target to
 * shoot and a fallback target to approach, and, only when neither exists and AI thinking is
 * allowed, the closest alarm point of its people. Puppet and mesmerized checks come next and
 * override every order. After that the code dispatches on the order type: none or follow,
 * move-and-attack or guard, attack, hold, skill, and anything else as a plain move. Shooting
 * always requires enough mana for one shot, and every returned state, including the rooted
 * variants picked while rooted, is read from TUnitTemplateMoverShooter properties filled by its
 * Init.
 */
using Common;
using Common.Geom;
using Common.Helper;
using Common.Unit;

namespace UnitTemplate.UnitType {
public class TBrainMoverShooter : TBrainMoverBase {

    public TBrainMoverShooter() {
    }

    protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam) {

        // Assumes the unit's type is a TUnitTemplateMoverShooter, because every state returned
        // below is read from it.
        TUnitTemplateMoverShooter _unitType = unit.UnitType as TUnitTemplateMoverShooter;

        KillMoveOrder_IFN(unit);

        TUnit _bestTarget = null;
        TUnit _bestTargetOrBuildNotCompleted = null;
        TVector2D _bestAlarm = TVector2D.Null;
        // Example: with 3 mana and a weapon ManaCost of 5 this is false, so the branches below
        // move or idle instead of entering a shoot state.
        bool _hasMana = THelperMana.GetMana(unit) >= _unitType.UnitTemplateData.Weapon.ManaCost;

        // Without a scanner, both targets stay null. The first output is used as something to
        // shoot at now, and the second as something to walk toward with StateMoveAndAttack.
        if (unit.Scanner != null) {
            unit.Scanner.BestEnemyTargetFromScanner(unit, _unitType.UnitTemplateData.Weapon,
                _unitType.UnitTemplateData.ReactionRadius, out _bestTarget, out _bestTargetOrBuildNotCompleted);
        }

        // The alarm point is only looked up when the scanner found nothing and the unit is not
        // flagged NoThinkingAI. Otherwise it stays TVector2D.Null and its branches are skipped.
        if (_bestTargetOrBuildNotCompleted == null && _bestTarget == null && !unit.NoThinkingAI) {
            double _dist = CalculateAlarmDistance(unit, _unitType.UnitTemplateData.ReactionRadius);
            // The search uses the current game time and the time of the unit's last order. A
            // result for which IsNull() is true means no alarm applies.
            _bestAlarm = unit.People.AlarmPointGIS.GetClosestOrNull(unit.Position2D, _dist,
                unit.World.Scheduler.GameTimeInSeconds, unit.GameTimeLastReceivedOrder);
        }

        // Puppet and mesmerized are checked after the scans but before any order, so they win over
        // every order type. Both return a null state parameter.
        if (unit.PuppetTrajectory != null) {
            stateParam = null;
            return _unitType.StatePuppet;
        }

        if (THelperRootMez.IsMesmerized(unit)) {
            stateParam = null;
            return _unitType.StateMesmerized;
        }

        // No order and a follow order share one path. The follow target only changes what the idle
        // fallback does.
        if (unit.FirstOrder == null || unit.FirstOrder.OrderType == TAIConst.OrderFollowUnit) {
            TUnit _followUnit = null;
            if (unit.FirstOrder != null && unit.FirstOrder.OrderType == TAIConst.OrderFollowUnit) {
                // Follow orders are assumed to be TOrderWithUnit.
                _followUnit = (unit.FirstOrder as TOrderWithUnit).UnitValue;
            }
            if (_bestTarget != null) {
                // Without mana, the unit does not close in on the target. It idles or follows
                // instead.
                if (_hasMana) {
                    if (THelperRootMez.IsRooted(unit)) {
                        stateParam = new TStateParamUnit(_bestTarget);
                        return _unitType.StateShootRooted;
                    }
                    stateParam = new TStateParamUnit(_bestTarget);
                    return _unitType.StateShoot;
                } else {
                    return LaunchThinkNothingOrFollowUnit(unit, _followUnit, _unitType.StateDoNothing, _unitType.StateMove, _unitType.StateRooted, out stateParam);
                }

            } else if (_bestTargetOrBuildNotCompleted != null) {
                // A fallback target is approached rather than shot, and mana is not checked here.
                return LaunchThinkGoTo(unit, _bestTargetOrBuildNotCompleted, _unitType.StateMoveAndAttack, _unitType.StateRooted, out stateParam);
            } else if (!_bestAlarm.IsNull()) {
                return LaunchThinkGoTo(unit, _bestAlarm, _unitType.StateMoveAndAttack, _unitType.StateRooted, out stateParam);
            }
            // Nothing seen and no alarm, so the unit idles or keeps following.
            return LaunchThinkNothingOrFollowUnit(unit, _followUnit, _unitType.StateDoNothing, _unitType.StateMove, _unitType.StateRooted, out stateParam);

        } else if (unit.FirstOrder.OrderType == TAIConst.OrderMoveAndAttackWithDestination ||
                unit.FirstOrder.OrderType == TAIConst.OrderGuardPosition) {
            bool _isGuard = (unit.FirstOrder.OrderType == TAIConst.OrderGuardPosition);
            if (_isGuard) {
                // Guard filtering applies to player units and to AI units above half PV. An AI
                // unit at 50% PV or less keeps every target, however far from its post.
                if (unit.People.IsPlayer || THelperPV.GetPVProportion(unit) > 0.5) {
                    TVector2D _initDestination = (unit.FirstOrder as TOrderWithDestination).Destination;
                    if (_bestTarget != null) {
                        // Example with ReactionRadius 5: a target is dropped only if it is more
                        // than 10 from the guard destination and more than 2.5 from the unit. So a
                        // target 12 from the post but 2 from the unit is kept.
                        if (THelperGeom.Distance2D(_bestTarget.Position2D, _initDestination) > 2.0 * _unitType.UnitTemplateData.ReactionRadius &&
                                THelperGeom.Distance2D(_bestTarget.Position2D, unit.Position2D) > 0.5 * _unitType.UnitTemplateData.ReactionRadius) {
                            _bestTarget = null;
                        }
                    }
                    if (_bestTargetOrBuildNotCompleted != null) {
                        if (THelperGeom.Distance2D(_bestTargetOrBuildNotCompleted.Position2D, _initDestination) > 2.0 * _unitType.UnitTemplateData.ReactionRadius &&
                                THelperGeom.Distance2D(_bestTargetOrBuildNotCompleted.Position2D, unit.Position2D) > 0.5 * _unitType.UnitTemplateData.ReactionRadius) {
                            _bestTargetOrBuildNotCompleted = null;
                        }
                    }
                    // The alarm point uses the same two distance limits and is reset to
                    // TVector2D.Null when both are exceeded.
                    if (!_bestAlarm.IsNull()) {
                        if (THelperGeom.Distance2D(_bestAlarm, _initDestination) > 2.0 * _unitType.UnitTemplateData.ReactionRadius &&
                                THelperGeom.Distance2D(_bestAlarm, unit.Position2D) > 0.5 * _unitType.UnitTemplateData.ReactionRadius) {
                            _bestAlarm = TVector2D.Null;
                        }
                    }
                }
            }
            if (_bestTarget != null) {
                if (_hasMana) {
                    if (THelperRootMez.IsRooted(unit)) {
                        stateParam = new TStateParamUnit(_bestTarget);
                        return _unitType.StateShootRooted;
                    }
                    stateParam = new TStateParamUnit(_bestTarget);
                    return _unitType.StateShoot;
                } else {
                    // Without mana, the unit keeps walking to its ordered destination instead of
                    // approaching the target it cannot shoot.
                    TOrderWithDestination _order = unit.FirstOrder as TOrderWithDestination;
                    return LaunchThinkGoTo(unit, _order.Destination, _unitType.StateMoveAndAttack, _unitType.StateRooted, out stateParam);
                }

            } else if (_bestTargetOrBuildNotCompleted != null) {
                // With mana, the unit walks toward the fallback target. Without mana, it continues
                // to the order destination.
                if (_hasMana) {
                    return LaunchThinkGoTo(unit, _bestTargetOrBuildNotCompleted, _unitType.StateMoveAndAttack, _unitType.StateRooted, out stateParam);
                } else {
                    TOrderWithDestination _order = unit.FirstOrder as TOrderWithDestination;
                    return LaunchThinkGoTo(unit, _order.Destination, _unitType.StateMoveAndAttack, _unitType.StateRooted, out stateParam);
                }

            } else if (!_bestAlarm.IsNull()) {
                return LaunchThinkGoTo(unit, _bestAlarm, _unitType.StateMoveAndAttack, _unitType.StateRooted, out stateParam);
            }

            // Nothing to react to, so the unit heads for the order destination. Within 0.2 of it
            // the unit counts as arrived, for example at 0.15 it idles instead of issuing another
            // move.
            TOrderWithDestination _order2 = unit.FirstOrder as TOrderWithDestination;
            if (THelperGeom.Distance2D(unit.Position2D, _order2.Destination) < 0.2) {
                return LaunchThinkNothing(unit, _unitType.StateDoNothing, _unitType.StateRooted, out stateParam);
            }
            return LaunchThinkGoTo(unit, _order2.Destination, _unitType.StateMoveAndAttack, _unitType.StateRooted, out stateParam);
        } else if (unit.FirstOrder.OrderType == TAIConst.OrderAttackUnit ||
                   unit.FirstOrder.OrderType == TAIConst.OrderAttackUnitOnce) {
            // The attack target comes from the order itself. If the scanner reports it shootable,
            // the unit shoots, or idles when out of mana. Otherwise it chases with
            // StateMoveToAttack, whose scanner callback triggers a new think once shooting becomes
            // possible.
            TUnit _enemyUnit = (unit.FirstOrder as TOrderWithUnit).UnitValue;
            if (unit.Scanner != null && unit.Scanner.CanShootAt(unit, _enemyUnit, _unitType.UnitTemplateData.Weapon)) {
                if (_hasMana) {
                    if (THelperRootMez.IsRooted(unit)) {
                        stateParam = new TStateParamUnit(_enemyUnit);
                        return _unitType.StateShootRooted;
                    }
                    stateParam = new TStateParamUnit(_enemyUnit);
                    return _unitType.StateShoot;
                } else {
                    return LaunchThinkNothing(unit, _unitType.StateDoNothing, _unitType.StateRooted, out stateParam);
                }
            } else {
                return LaunchThinkGoTo(unit, _enemyUnit, _unitType.StateMoveToAttack, _unitType.StateRooted, out stateParam);
            }

        } else if (unit.FirstOrder.OrderType == TAIConst.OrderHoldPosition) {
            // Hold never moves the unit. It shoots only at a scanner target it has mana for, and
            // ignores fallback targets and alarms.
            if (_bestTarget != null) {
                if (_hasMana) {
                    if (THelperRootMez.IsRooted(unit)) {
                        stateParam = new TStateParamUnit(_bestTarget);
                        return _unitType.StateShootRooted;
                    }
                    stateParam = new TStateParamUnit(_bestTarget);
                    return _unitType.StateShoot;
                }
            }
            return LaunchThinkNothing(unit, _unitType.StateDoNothing, _unitType.StateRooted, out stateParam);

        } else if (unit.FirstOrder.OrderType == TAIConst.OrderSkill) {
            // The skill is identified by the order's IntValue.
            TOrderWithAll _order3 = unit.FirstOrder as TOrderWithAll;
            TSkill _skill = unit.UnitType.FindSkillOrNull(unit, _order3.IntValue);
            // A skill with a specific unit state walks into range first when its target type needs
            // a range. Example: RangeToTarget 4 at distance 6 gives a move, while distance 3
            // enters the skill state directly.
            if (_skill.StateOfUnit.IsSpecificState) {
                if (_skill.TargetType.IsRangeNecessary &&
                    THelperGeom.Distance2D(unit.Position2D, _skill.CurrentTargetPosition(unit, _order3)) >
                   _skill.TargetType.RangeToTarget) {
                    return LaunchThinkGoTo(unit, _skill.CurrentTargetPosition(unit, _order3), _unitType.StateMoveToAttack,
                        _unitType.StateRooted, out stateParam);
                }
                if (THelperRootMez.IsRooted(unit)) {
                    // The skill state receives the order's unit, skill id and destination together
                    // in a TStateParamAll.
                    stateParam = new TStateParamAll(_order3.UnitValue, _order3.IntValue, _order3.Destination);
                    return _unitType.StateSkillRooted;
                }

                stateParam = new TStateParamAll(_order3.UnitValue, _order3.IntValue, _order3.Destination);
                return _unitType.StateSkill;
            }
            // A skill without a specific state but with a target unit is handled exactly like an
            // attack order. Without a target unit, the unit idles.
            if (_order3.UnitValue != null) {
                TUnit _enemyUnit = _order3.UnitValue;
                if (unit.Scanner != null && unit.Scanner.CanShootAt(unit, _enemyUnit, _unitType.UnitTemplateData.Weapon)) {
                    if (_hasMana) {
                        if (THelperRootMez.IsRooted(unit)) {
                            stateParam = new TStateParamUnit(_enemyUnit);
                            return _unitType.StateShootRooted;
                        }

                        stateParam = new TStateParamUnit(_enemyUnit);
                        return _unitType.StateShoot;
                    } else {
                        return LaunchThinkNothing(unit, _unitType.StateDoNothing, _unitType.StateRooted, out stateParam);
                    }
                } else {
                    return LaunchThinkGoTo(unit, _enemyUnit, _unitType.StateMoveToAttack, _unitType.StateRooted, out stateParam);
                }
            }
            return LaunchThinkNothing(unit, _unitType.StateDoNothing, _unitType.StateRooted, out stateParam);
        } else {
            // Any other order, such as a plain move, is treated as a TOrderWithDestination and
            // uses StateMove. In TUnitTemplateMoverShooter.Init, StateMove is the moving state
            // built without a scanner callback.
            TOrderWithDestination _order = unit.FirstOrder as TOrderWithDestination;
            return LaunchThinkGoTo(unit, _order.Destination, _unitType.StateMove, _unitType.StateRooted, out stateParam);
        }
    }
}
}
