/*
 * Builds a state that repeatedly waits testPeriod seconds and ends its repeat command as soon as
 * IsTargetDetected finds a qualifying unit inside the detection surface. The repeat command is
 * created once in the constructor, and the same instance is returned for every unit that enters
 * the state. Build wires that command and the optional exit callback into the state type.
 */
using System;
using Common.Generic;
using Common.CommandBase;
using Common.CommandIA;
using Common.Delaunay;
using Common.Unit;
using Common;
using UnitTemplate.Common;

namespace UnitTemplate.StateType
{
    public class TStateTypeBuilderDetect : TStateTypeBuilder
    {
	    private bool m_OnlyEnnemy;
	    private bool m_OnlyPlayerUnits;
	    private double m_TestPeriod;
	    private TSurface m_Surface;
	    private Action<TUnit> m_OnExitOnMasterOrSlaveOnly;

	    /// <param name="onlyEnnemy">If true, detect only if enemy unit in detection area.</param>
	    /// <param name="onlyPlayerUnits">Detect only if player unit in detection area.</param>
	    /// <param name="testPeriod">How often test of detection will be processed. Must be > 0.</param>
	    /// <param name="surface">Detection surface. NOT NULL.</param>
	    /// <param name="onExitOnMasterOrSlaveOnly">Function called when a unit is detected. NULL for no function.</param>
	    public TStateTypeBuilderDetect(
	        bool onlyEnnemy,
	        bool onlyPlayerUnits,
	        double testPeriod,
	        TSurface surface,
	        Action<TUnit> onExitOnMasterOrSlaveOnly)
	    {
	        m_OnlyEnnemy = onlyEnnemy;
	        m_OnlyPlayerUnits = onlyPlayerUnits;
	        m_TestPeriod = testPeriod;
	        m_Surface = surface;
	        m_OnExitOnMasterOrSlaveOnly = onExitOnMasterOrSlaveOnly;

			m_Command = new TCommandRepeat
	        {
	            Command = new TCommandWait(m_TestPeriod),
	            ExitIfConditionIsTrue = new TConditionCallFunctionWithUnit(IsTargetDetected),
	        };
	    }

	    public override void Build(TStateType stateType)
		{
	        stateType.CreateWaitingCommandOnMasterOrSlaveOnly = Detect_CreateWaitingCommandFunction;
	        
	        stateType.OnExitOnMasterOrSlaveOnly = m_OnExitOnMasterOrSlaveOnly;
		}
		
		private TCommand m_Command;

	    private TCommand Detect_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
	    {
	        return m_Command;
        }

	    /// <summary>
	    /// Candidates come from the unit grid inside the surface's bounding box. Each must be
	    /// alive, shootable, started and able to move (speed above zero), and must truly intersect
	    /// the surface. The flags are checked in order: m_OnlyEnnemy takes precedence over
	    /// m_OnlyPlayerUnits, and with both false any qualifying unit counts. A candidate rejected
	    /// by a flag does not stop the scan.
	    /// </summary>
	    private bool IsTargetDetected(TUnit unit)
	    {
            var bb = m_Surface.GetBoundingBox(unit);
	        foreach (var adj in unit.World.UnitGrid.Select(bb))
			{
		        if ((!adj.Killed) && (adj.UnitType.IsShootable) && (adj.Started) && (adj.UnitType.RetrieveSpeed(adj) > 0.0))
		        {
	                if (m_Surface.Intersect(unit, adj))
	                {
	                    if (m_OnlyEnnemy)
	                    {
	                        if (unit.People.ShootAt(adj.People))
	                        {
	                            return true;
	                        }
	                    }
	                    else if (m_OnlyPlayerUnits)
	                    {
	                        if (adj.People.IsPlayer)
	                        {
	                            return true;
	                        }
                    	}
	                    else
	                    {
	                        return true;
	                    }
	                }
				}
	        }
	        return false;
	    }
    }
}
