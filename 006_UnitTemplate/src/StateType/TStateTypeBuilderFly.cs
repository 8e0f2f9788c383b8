/*
 * Builds the flying state. The waiting command is fixed in the constructor and always includes
 * TCommandKeepCloseToTrajectory. It may also include a repeated scanner wait, which ends when the
 * supplied predicate returns true, and periodic thinking. On the master or slave-only side,
 * entering the state drops the current trajectory when it no longer leads to the new destination.
 * On the slave side, entering the state launches a TCommandFly through the client command manager
 * toward the state's position or target unit.
 */
using System;
using Common.Delaunay;
using Common.Geom;
using Common.Helper;
using Common.World;
using Common.Unit;
using Common;
using Common.CommandBase;
using Common.CommandIA;
using Common.CommandIAClient;
using Common.Generic;

namespace UnitTemplate.StateType
{
    public class TStateTypeBuilderFly : TStateTypeBuilder
    {
        private Func<TUnit, bool> m_ShouldThinkIfScannerChange;
        private bool m_PeriodicThink;

		public TStateTypeBuilderFly(
            Func<TUnit, bool> shouldThinkIfScannerChange = null,
            bool periodicThink = false)
        {
            m_PeriodicThink = periodicThink;
            m_ShouldThinkIfScannerChange = shouldThinkIfScannerChange;
                
            // With a scanner predicate, the scanner wait repeats until the predicate accepts the
            // unit. The early return keeps the later configurations from overwriting this command.
            if (m_ShouldThinkIfScannerChange != null)
            {
				var concurrent = new TCommandConcurrent();
				
				concurrent.List = new global::Common.Generic.TList<TCommand>();
				
				concurrent.List.Add(
				    new TCommandRepeat
				    {
				        Command = new TCommandWaitEnemyDetectedOnScanner(),
				        ExitIfConditionIsTrue = new TConditionCallFunctionWithUnit(m_ShouldThinkIfScannerChange), 
				    });
			    concurrent.List.Add(new TCommandKeepCloseToTrajectory());
				if (m_PeriodicThink)
				{
			    	concurrent.List.Add(new TCommandPeriodicThink(1.0, 0.1));
				}
			    
			    m_Command = concurrent;
			    return;
            }
            if (m_PeriodicThink)
            {
				var concurrent = new TCommandConcurrent();
				
				concurrent.List = new global::Common.Generic.TList<TCommand>();
				
			    concurrent.List.Add(new TCommandKeepCloseToTrajectory());
		    	concurrent.List.Add(new TCommandPeriodicThink(1.0, 0.1));
			    
			    m_Command = concurrent;
			    return;
			}
			
			m_Command = new TCommandKeepCloseToTrajectory();
		}

	    public override void Build(TStateType stateType)
		{
        	stateType.OnEnterOnMasterOrSlaveOnly = Fly_OnEnterOnMaster;
        	stateType.OnExitOnMasterOrSlaveOnly = Fly_OnExitOnMaster;
        	
        	stateType.OnEnterOnSlave = Fly_OnEnterOnSlave;
        	stateType.OnExitOnSlave = Fly_OnExitOnSlave;
	        stateType.CreateWaitingCommandOnMasterOrSlaveOnly = Fly_CreateWaitingCommandFunction;
		}
		
		private TCommand m_Command;
		
	    private TCommand Fly_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
	    {
	        return m_Command;
        }
        
        /// <summary>
        /// The state parameter is expected to be either a position or a unit; for a unit, the
        /// destination is its approach point from THelperImpact. The trajectory is kept when its
        /// wanted destination is within 0.5 of the new one, so re-entering with nearly the same
        /// goal keeps the existing trajectory.
        /// </summary>
        private void SetCurrentTrajectoryToNullIfNotSameDestination(TUnit unit)
        {
            TVector2D newDestination;
            if (unit.State.StateParam is TStateParamPosition)
            {
                newDestination = (unit.State.StateParam as TStateParamPosition).Position;
            }
            else
            {
                TUnit unitToReach = (unit.State.StateParam as TStateParamUnit).Unit;
                newDestination = THelperImpact.GetApproachPoint(unit, unitToReach);
            }

            if (unit.Trajectory != null) // Il arrive qu'un nouvel ordre soit donné avant que la trajectoile n'ait pu être calculée.
            {
                if (!unit.Trajectory.WantedDestination.IsClose(newDestination, 0.5))
                {
                	unit.Trajectory = null;
                }
            }
        }
        
        private void Fly_OnEnterOnMaster(TUnit unit)
        {
        	SetCurrentTrajectoryToNullIfNotSameDestination(unit);
        }
        
        private void Fly_OnExitOnMaster(TUnit unit)
        {
        }
        
        private void Fly_OnEnterOnSlave(TUnit unit)
        {
        	var commandFly = new TCommandFly();

            // For a position, the fly command is told to read the position from the state
            // parameter instead of receiving it directly. For a unit, the unit itself becomes the
            // target.
            if (unit.State.StateParam is TStateParamPosition)
            {
              	TVector2D position = (unit.State.StateParam as TStateParamPosition).Position;
                commandFly.UseStateParamPosition = true;
            }
            else
            {
                TUnit unitToReach = (unit.State.StateParam as TStateParamUnit).Unit;
                commandFly.Target = unitToReach;
            }

            unit.UnitClientData.CommandManagerState.LaunchCommand(commandFly, unit);
        }
        
        private void Fly_OnExitOnSlave(TUnit unit)
        {
        }
    }
}
