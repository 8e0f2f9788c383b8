/*
 * Sets up a move state whose behaviour is split between master and slave sides. The constructor
 * prebuilds one concurrent command that keeps the unit near its trajectory and thinks
 * periodically. When a predicate is given, that command also holds a repeated wait for enemies on
 * the scanner, which stops once the predicate returns true. The master-or-slave-only waiting
 * callback hands back that same instance on every call. Entering on master drops the current
 * trajectory if its destination no longer matches the state parameter, and entering on slave
 * launches a path search toward the position or unit target.
 */
using System;
using Common;
using Common.Geom;
using Common.Unit;
using Common.CommandBase;
using Common.CommandProtocol;
using Common.Helper;
using Common.World;
using Common.CommandIAClient;
using Common.CommandIA;
using Common.Generic;
using Common.Delaunay;
namespace UnitTemplate.StateType
{
    public class TStateTypeBuilderMove : TStateTypeBuilder
    {

        /// <summary>
        /// Optional predicate; when null the scanner-watching branch is left out of m_Command.
        /// </summary>
        private Func<TUnit, bool> m_ShouldThinkIfScannerChange;
        /// <summary>
        /// Built once in the constructor and returned for every unit that enters this state.
        /// </summary>
        private TCommand m_Command;
        private double m_ShootRadius;

        public TStateTypeBuilderMove(Func<TUnit, bool> shouldThinkIfScannerChange, double shootRadius)
        {
            m_ShouldThinkIfScannerChange = shouldThinkIfScannerChange;
            m_ShootRadius = shootRadius;
            if (m_ShouldThinkIfScannerChange != null)
            {
                TCommandConcurrent con = new TCommandConcurrent();
                con.List = new TList<TCommand>();

                // Loops waiting for enemies on the scanner and ends the loop as soon as the
                // predicate returns true for the unit.
                TCommandRepeat think = new TCommandRepeat();
                think.Command = new TCommandWaitEnemyDetectedOnScanner();
                TConditionCallFunctionWithUnit con2 = new TConditionCallFunctionWithUnit(m_ShouldThinkIfScannerChange);
                think.ExitIfConditionIsTrue = con2;
                con.List.Add(think);
                con.List.Add(new TCommandKeepCloseToTrajectory());
                con.List.Add(new TCommandPeriodicThink(1, 0.1));
                m_Command = con;
            }
            else
            {
                TCommandConcurrent con = new TCommandConcurrent();
                con.List = new TList<TCommand>();
                con.List.Add(new TCommandKeepCloseToTrajectory());
                con.List.Add(new TCommandPeriodicThink(1, 0.1));
                m_Command = con;

            }
        }
        #region copy and constructor
        public override void Build(TStateType stateType)
        {
            stateType.OnEnterOnMasterOrSlaveOnly = Move_OnEnterOnMaster;
            stateType.OnExitOnMasterOrSlaveOnly = Move_OnExitOnMaster;
            stateType.OnEnterOnSlave = Move_OnEnterOnSlave;
            stateType.OnExitOnSlave = Move_OnExitOnSlave;
            stateType.CreateWaitingCommandOnMasterOrSlaveOnly = Move_CreateWaitingCommandFunction;
        }
        #endregion

        #region move
        private TCommand Move_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
        {
            return m_Command;
        }

        private void SetCurrentTrajectoryToNullIfNotSameDestination(TUnit unit)
        {
            TVector2D destination;
            if (unit.State.StateParam is TStateParamPosition)
            {
                destination = (unit.State.StateParam as TStateParamPosition).Position;
            }
            else
            {

                // A unit parameter is aimed at the approach point computed by THelperImpact rather
                // than at the target's own position.
                TUnit unitTarget = (unit.State.StateParam as TStateParamUnit).Unit;
                destination = THelperImpact.GetApproachPoint(unit, unitTarget);
            }
            if (unit.Trajectory != null)
            {
                // A destination within 0.5 of the trajectory's wanted destination keeps it: wanted
                // (10,10) with new (10.3,10) keeps the path, while new (11,10) sets the trajectory
                // to null.
                if (!(unit.Trajectory.WantedDestination.IsClose(destination, 0.5)))
                {
                    unit.Trajectory = null;
                    return;
                }

            }
        }

        private void Move_OnEnterOnMaster(TUnit unit)
        {
            SetCurrentTrajectoryToNullIfNotSameDestination(unit);
        }


        private void Move_OnExitOnMaster(TUnit unit)
        {

        }

        private void Move_OnEnterOnSlave(TUnit unit)
        {
            TCommand cmd;

            TCommandSearchAndFollowPath cmdSearch = new TCommandSearchAndFollowPath();
            double shootRadius = m_ShootRadius;
            if (unit.World.IsMultiPlayer)
            {
                // In multiplayer the radius is raised to at least
                // TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER, never lowered.
                shootRadius = Math.Max(m_ShootRadius, TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER);
            }
            cmdSearch.ShootRadius = shootRadius;
            // Target and limit radius are set only on a slave master; other slaves launch the
            // search with only the shoot radius set.
            if (unit.IsSlaveMaster)
            {
                if (unit.State.StateParam is TStateParamPosition)
                {
                    cmdSearch.UseStateParamPosition = true;
                
                }
                else
                {
                    TUnit unitTarget = (unit.State.StateParam as TStateParamUnit).Unit;
                    cmdSearch.Target = unitTarget;
                }
                // Twice the unit's scaled radius: scale 1.5 and radius 2 give 6.
                cmdSearch.InitLimitRadius = unit.Scale * unit.UnitType.RetrieveRadius() * 2.0;
            }
            cmd = cmdSearch;
            unit.UnitClientData.CommandManagerState.LaunchCommand(cmd, (IContextGetter)unit);
        }

        private void Move_OnExitOnSlave(TUnit unit)
        {
        }
        #endregion


    }
}
