/*
 * Drives a single attack with a weapon that IGetWeapon supplies per unit. On master-or-slave-only
 * entry the shooter marks its own spot in its people's danger zone, drops its trajectory and pays
 * the weapon's mana cost scaled by its level. Slave entry notifies skill use, plays a minimap blip
 * on a non-healing target and turns the unit toward it. The waiting command is a sequence:
 * optional facing, pre-shoot wait, a forked damage command, post-shoot wait, and for one-shot
 * attack or skill orders a command that ends the order.
 */
using System;
using Common;
using Common.Geom;
using Common.Unit;
using Common.CommandBase;
using Common.CommandProtocol;
using Common.Helper;
using Common.World;
using UnitTemplate.Common;
using Common.CommandIAClient;
namespace UnitTemplate.StateType
{
    public class TStateTypeBuilderShoot : TStateTypeBuilder
    {


        /// <summary>
        /// Supplies the pre-shoot and post-shoot delays per unit.
        /// </summary>
        private IGetShootDuration m_GetShootDuration;

        /// <summary>
        /// Queried again in each callback, so each one uses the weapon returned for the unit at
        /// that call.
        /// </summary>
        private IGetWeapon m_GetWeapon;
        /// <summary>
        /// When true the unit is turned toward the target on slave entry and a TCommandSetMatrix
        /// opens the sequence.
        /// </summary>
        private bool m_SetUnitOrientation;
        public TStateTypeBuilderShoot(IGetShootDuration getShootDuration, IGetWeapon getWeapon, bool setUnitOrientation = true)
        {
            m_GetWeapon = getWeapon;
            m_GetShootDuration = getShootDuration;
            m_SetUnitOrientation = setUnitOrientation;
        }
        #region copy and constructor
        public override void Build(TStateType stateType)
        {
            stateType.CreateWaitingCommandOnMasterOrSlaveOnly = Shoot_CreateWaitingCommandFunction;
            stateType.OnEnterOnSlave = Shoot_OnEnterOnSlave;
            stateType.OnEnterOnMasterOrSlaveOnly = Shoot_OnEnterOnMasterOrSlaveOnly;
        }
        #endregion

        #region shoot
        private void Shoot_OnEnterOnMasterOrSlaveOnly(TUnit unit)
        {
            TWeapon weapon = m_GetWeapon.GetWeapon(unit);

            // Marks a box around the shooter's own position in its people's danger zone, stamped
            // with the current game time.
            unit.People.DangerZoneGIS.Mark(new TBoundingBox2D(unit.Position2D, 8), unit.Position2D, unit.World.Scheduler.GameTimeInSeconds, 10.0, null);
            unit.PropagatePositionOrientation_IFN();

            // The unit is left with no trajectory to follow while it is in the shoot state.
            unit.Trajectory = null;

            if (weapon.ManaCost > 0)
            {
                int level = THelperLevel.GetLevel(unit);
                int manaCost;
                // Levels 1 to 3 scale the cost by the tuning multiplier and round it; e.g.
                // ManaCost 10 with a multiplier of 0.75 gives 7.5, which Math.Round's default
                // to-even rounding turns into 8. Any other level pays the raw cost.
                switch (level)
                {
                    case 1:
                        manaCost = (int)System.Math.Round(weapon.ManaCost * unit.World.Tuning.ManaUsedMultiplicator.Level1);
                        break;
                    case 2:
                        manaCost = (int)System.Math.Round(weapon.ManaCost * unit.World.Tuning.ManaUsedMultiplicator.Level2);
                        break;
                    case 3:
                        manaCost = (int)System.Math.Round(weapon.ManaCost * unit.World.Tuning.ManaUsedMultiplicator.Level3);
                        break;
                    default:
                        manaCost = weapon.ManaCost;
                        break;
                }
                // The cost is removed as negative mana, and the same amount is then passed on to
                // count toward level gain.
                THelperMana.AddOrRemoveMana(unit, -manaCost);
                THelperMana.TryToIncreaseLevelUsingMana(unit, manaCost);
            }
        }

        private void Shoot_OnEnterOnSlave(TUnit unit)
        {
            // Skill orders whose skill has no specific state report their use here, on the slave
            // side.
            if (unit.FirstOrder != null && unit.FirstOrder.OrderType == TAIConst.OrderSkill)
            {
                TOrderWithAll order = unit.FirstOrder as TOrderWithAll;
                TSkill skill = unit.UnitType.FindSkillOrNull(unit, order.IntValue);
                if (!skill.StateOfUnit.IsSpecificState)
                {
                    skill.UsageType.NotifyUse(unit, skill);
                }
            }
            if (unit.State.StateParam is TStateParamUnit)
            {
                if ((unit.State.StateParam as TStateParamUnit).Unit != null)
                {
                    TUnit u = (unit.State.StateParam as TStateParamUnit).Unit;
                    TWeapon weapon = m_GetWeapon.GetWeapon(unit);
                    // Healing weapons skip the minimap blip, but the unit still turns toward the
                    // target.
                    if (!weapon.IsHealingWeapon)
                    {
                        TMinimapBlip minimap = new TMinimapBlip(2, false, 8.0, 1.0, new TColor(255, 255, 0, 0));
                        u.World.WorldClientData.PlayMinimapBlip_IFP(minimap, u.Position2D, u.People);
                    }
                    TVector2D position2D = u.Position2D.Remove(unit.Position2D);
                    // A zero offset, shooter and target on the same spot, leaves the orientation
                    // unchanged rather than normalizing it.
                    if (m_SetUnitOrientation && !position2D.IsZero())
                    {
                        unit.SetPositionOrientation(unit.Position2D, position2D.Normalize());
                    }
                }
            }
            else if (unit.State.StateParam is TStateParamPosition)
            {
                // A position parameter gets the same turn toward the point, with no blip.
                TVector2D position2D = (unit.State.StateParam as TStateParamPosition).Position;
                TVector2D diff = position2D.Remove(unit.Position2D);
                if (m_SetUnitOrientation && !diff.IsZero())
                {
                    unit.SetPositionOrientation(unit.Position2D, diff.Normalize());
                }
            }
        }

        /// <summary>
        /// Both branches build the same five-step shape; only the target unit passed on and the
        /// source of the aim point differ.
        /// </summary>
        private TCommand Shoot_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
        {
            if (unit.State.StateParam is TStateParamUnit)
            {
                if ((unit.State.StateParam as TStateParamUnit).Unit != null)
                {
                    TUnit unitTarget = (unit.State.StateParam as TStateParamUnit).Unit;
                    TVector2D orientationMouse = unitTarget.Position2D.Remove(unit.Position2D);
                    // A zero offset faces (1,0) instead of being normalized; the position branch
                    // below does the same.
                    if (orientationMouse.IsZero())
                    {
                        orientationMouse = new TVector2D(1, 0);
                    }
                    else
                    {
                        orientationMouse = orientationMouse.Normalize();
                    }
                    // The damage command receives both the target unit and its position as read
                    // here.
                    TVector2D positionTarget = unitTarget.Position2D;

                    TCommandSequence seq = new TCommandSequence();
                    seq.List = new global::Common.Generic.TList<TCommand>();
                    if (m_SetUnitOrientation)
                    {
                        TCommandSetMatrix setMatrix = new TCommandSetMatrix();
                        setMatrix.UnitId = unit.Id;
                        setMatrix.Orientation2D = orientationMouse;
                        setMatrix.SetOrientation2D = true;
                        seq.List.Add(setMatrix);
                    }
                    // Both delays come from m_GetShootDuration for this unit.
                    double delayBeforePostShoot = m_GetShootDuration.GetDurationPreShoot(unit);
                    double delayPostShoot = m_GetShootDuration.GetDurationPostShoot(unit);

                    // A one-shot attack order shortens both delays by 20 percent: pre 0.5 s and
                    // post 1.0 s become 0.4 s and 0.8 s.
                    if (unit.FirstOrder != null && unit.FirstOrder.OrderType == TAIConst.OrderAttackUnitOnce)
                    {
                        double coef = 0.8;
                        delayBeforePostShoot *= coef;
                        delayPostShoot *= coef;
                    }

                    TCommandWait wait = new TCommandWait();
                    wait.NbSeconds = delayBeforePostShoot;
                    seq.List.Add(wait);


                    // The damage sits between the two waits, so it is reached after the pre-shoot
                    // delay and the post-shoot delay follows it.
                    TCommand shoot = CreateCommandWaitAndDamage(unit, unitTarget, positionTarget);
                    TCommandFork shootFork = new TCommandFork(shoot);
                    shootFork.DoNotCreatePin = true;

                    seq.List.Add(shootFork);

                    wait = new TCommandWait();
                    wait.NbSeconds = delayPostShoot;
                    seq.List.Add(wait);
                    // Only one-shot attack and skill orders get a TCommandKillOrder after the
                    // shot; other orders get none.
                    if (unit.FirstOrder != null)
                    {
                        if (unit.FirstOrder.OrderType == TAIConst.OrderAttackUnitOnce || unit.FirstOrder.OrderType == TAIConst.OrderSkill)
                        {
                            TCommandKillOrder killOrder = new TCommandKillOrder();
                            killOrder.UnitId = unit.Id;
                            seq.List.Add(killOrder);
                        }
                    }
                    return seq;
                }
                else
                {
                    // A unit parameter without a target unit yields a 0.01 s wait and no shot.
                    return new TCommandWait(0.01);
                }

            }
            else if (unit.State.StateParam is TStateParamPosition)
            {
                // Ground-targeted shot: the same sequence as the unit branch, passing null as the
                // target unit.
                TVector2D positionTarget = (unit.State.StateParam as TStateParamPosition).Position;
                TVector2D orientationMouse = positionTarget.Remove(unit.Position2D);
                if (orientationMouse.IsZero())
                {
                    orientationMouse = new TVector2D(1, 0);
                }
                else
                {
                    orientationMouse = orientationMouse.Normalize();
                }


                TCommandSequence seq = new TCommandSequence();
                seq.List = new global::Common.Generic.TList<TCommand>();
                if (m_SetUnitOrientation)
                {
                    TCommandSetMatrix setMatrix = new TCommandSetMatrix();
                    setMatrix.UnitId = unit.Id;
                    setMatrix.Orientation2D = orientationMouse;
                    setMatrix.SetOrientation2D = true;
                    seq.List.Add(setMatrix);
                }
                double delayBeforePostShoot = m_GetShootDuration.GetDurationPreShoot(unit);
                double delayPostShoot = m_GetShootDuration.GetDurationPostShoot(unit);

                if (unit.FirstOrder != null && unit.FirstOrder.OrderType == TAIConst.OrderAttackUnitOnce)
                {
                    double coef = 0.8;
                    delayBeforePostShoot *= coef;
                    delayPostShoot *= coef;
                }
                TCommandWait wait = new TCommandWait();
                wait.NbSeconds = delayBeforePostShoot;
                seq.List.Add(wait);

                TCommand shoot = CreateCommandWaitAndDamage(unit, null, positionTarget);
                TCommandFork shootFork = new TCommandFork(shoot);
                shootFork.DoNotCreatePin = true;
                seq.List.Add(shootFork);


                wait = new TCommandWait();
                wait.NbSeconds = delayPostShoot;
                seq.List.Add(wait);
                if (unit.FirstOrder != null)
                {
                    if (unit.FirstOrder.OrderType == TAIConst.OrderAttackUnitOnce || unit.FirstOrder.OrderType == TAIConst.OrderSkill)
                    {
                        TCommandKillOrder killOrder = new TCommandKillOrder();
                        killOrder.UnitId = unit.Id;
                        seq.List.Add(killOrder);
                    }
                }
                return seq;
            }
            else
            {
                // Any other parameter type also yields a 0.01 s wait with no shot.
                return new TCommandWait(0.01);
            }
        }
        private TCommand CreateCommandWaitAndDamage(TUnit unit, TUnit targetUnitOrNull, TVector2D targetPosition)
        {
            TWeapon weapon = m_GetWeapon.GetWeapon(unit);
            // Requires the weapon to be a TWeaponCommon; the state's RandomIntBetweenZeroAnd99 is
            // passed to the damage command.
            TCommand cmd = (weapon as TWeaponCommon).CreateDamageCommandOnServer(unit, targetUnitOrNull, targetPosition, unit.State.RandomIntBetweenZeroAnd99, true);

            return cmd;

        }
        #endregion


    }
}
