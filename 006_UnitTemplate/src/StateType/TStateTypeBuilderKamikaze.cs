/*
 * Turns a unit into a delayed suicide attacker: after a fixed wait it deals damage to a target
 * unit or position, and leaving the state kills it. Build plugs four callbacks into a TStateType.
 * The waiting-command callback reads the state parameter and may first turn the unit toward the
 * target. It then waits m_DurationSuicide seconds and forks a TCommandDamage built from the
 * constructor's damage settings. On slave entry a minimap blip is played at the targeted unit, and
 * the exit callback ends the unit with a natural death.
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
using Common.CommandIA;
using Common.CommandIAClient;
using Common.Generic;
using Common.Delaunay;

namespace UnitTemplate.StateType
{
    public class TStateTypeBuilderKamikaze : TStateTypeBuilder
    {
        #region members

        /// <summary>
        /// Base damage handed to TCommandDamage, together with m_DamagePercentRandom and
        /// m_WeaponSplash.
        /// </summary>
        private double m_Damage;
        private double m_DamagePercentRandom;
        /// <summary>
        /// Seconds the sequence waits before the damage fork is reached.
        /// </summary>
        private double m_DurationSuicide;
        private TWeaponSplash m_WeaponSplash;
        /// <summary>
        /// When true, the sequence starts with a TCommandSetMatrix that turns the unit toward its
        /// target.
        /// </summary>
        private bool m_SetUnitOrientation;
        #endregion


        public TStateTypeBuilderKamikaze(double durationSuicide, bool setUnitOrientation, double damage, double damagePercentRandom, TWeaponSplash weaponSplash)
        {
            this.m_Damage = damage;
            this.m_DamagePercentRandom = damagePercentRandom;
            this.m_WeaponSplash = weaponSplash;
            m_DurationSuicide = durationSuicide;
            m_SetUnitOrientation = setUnitOrientation;
        }
        #region copy and constructor
        public override void Build(TStateType stateType)
        {
            stateType.CreateWaitingCommandOnMasterOrSlaveOnly = Suicide_CreateWaitingCommandFunction;
            stateType.OnExitOnMasterOrSlaveOnly = Suicide_OnExitOnMasterOrSlaveOnly;
            stateType.OnEnterOnSlave = Suicide_OnEnterOnSlave;
            stateType.OnEnterOnMasterOrSlaveOnly = Suicide_OnEnterOnMasterOrSlaveOnly;
        }
        #endregion

        #region suicide
        private void Suicide_OnEnterOnMasterOrSlaveOnly(TUnit unit)
        {
            unit.PropagatePositionOrientation_IFN();
        }

        private void Suicide_OnEnterOnSlave(TUnit unit)
        {
            // Only a unit parameter with a non-null target unit gets a blip; a position parameter
            // plays nothing.
            if (unit.State.StateParam is TStateParamUnit && (unit.State.StateParam as TStateParamUnit).Unit != null)
            {
                TUnit u = (unit.State.StateParam as TStateParamUnit).Unit;
                TMinimapBlip minimap = new TMinimapBlip(2, false, 8.0, 1.0, new TColor(255, 255, 0, 0));
                u.World.WorldClientData.PlayMinimapBlip_IFP(minimap, u.Position2D, u.People);
            }
        }

        private TCommand Suicide_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
        {
            TVector2D positionTarget;
            TVector2D orientationMouse;
            TUnit unitTarget;
            if (unit.State.StateParam is TStateParamUnit)
            {
                unitTarget = (unit.State.StateParam as TStateParamUnit).Unit;
                // Direction from the attacker to the target; e.g. attacker at (2,3) and target at
                // (5,7) give (3,4), normalized to (0.6,0.8). Equal positions give a zero vector,
                // which is not normalized and falls back to (1,0).
                orientationMouse = unitTarget.Position2D.Remove(unit.Position2D);
                if (orientationMouse.IsZero())
                {
                    orientationMouse = new TVector2D(1, 0);
                }
                else
                {
                    orientationMouse = orientationMouse.Normalize();
                }
                positionTarget = unitTarget.Position2D;
            }
            else
            {
                // Any other parameter is read as a position: the unit keeps its current facing and
                // no target unit is passed to the damage.
                positionTarget = (unit.State.StateParam as TStateParamPosition).Position;
                orientationMouse = unit.Orientation2D;
                unitTarget = null;
            }

            TCommandSequence seq = new TCommandSequence();
            seq.List = new TList<TCommand>();
            if (m_SetUnitOrientation)
            {
                TCommandSetMatrix setMatrix = new TCommandSetMatrix();
                setMatrix.UnitId = unit.Id;
                setMatrix.Orientation2D = orientationMouse;
                setMatrix.SetOrientation2D = true;
                seq.List.Add(setMatrix);
            }
            TCommandWait wait = new TCommandWait();
            wait.NbSeconds = m_DurationSuicide;
            seq.List.Add(wait);


            // Damage is the last step of the sequence, so it is reached only after the wait has
            // run.
            TCommand flowerPower = CreateCommandWaitAndDamage(unit, unitTarget, positionTarget);
            TCommandFork fp = new TCommandFork(flowerPower);
            fp.DoNotCreatePin = true;

            seq.List.Add(fp);
            return seq;
        }

        private TCommand CreateCommandWaitAndDamage(TUnit unit, TUnit targetUnit, TVector2D targetPosition)
        {

            TCommand cmd = new TCommandDamage(null, unit, targetUnit, targetPosition,
                 m_Damage, m_DamagePercentRandom, 0, m_WeaponSplash, unit.State.RandomIntBetweenZeroAnd99);

            return cmd;
        }

        private void Suicide_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            // Every exit from this state, not only one that follows the damage, kills the unit.
            unit.KillNaturalDeath(null);
        }

        #endregion
    }
}
