/*
 * Builds an idle state whose waiting command is chosen once in the constructor from two flags and
 * then returned for every unit. With enemy detection enabled, the command runs concurrently a
 * scanner wait, the base class's position-propagation command and, optionally, periodic thinking.
 * Without it, the command is either periodic thinking alone or an endless sleep.
 */
using Common.CommandBase;
using Common.CommandIA;
using Common.Unit;

namespace UnitTemplate.StateType
{
    public class TStateTypeBuilderDoNothing : TStateTypeBuilder
    {
        private bool m_ThinkOnEnemyDetected;
        private bool m_PeriodicThink;
        
        public TStateTypeBuilderDoNothing(
            bool thinkOnEnemyDetected = false,
            bool periodicThink = false)
        {
            m_ThinkOnEnemyDetected = thinkOnEnemyDetected;
            m_PeriodicThink = periodicThink;
                
            // Example: thinkOnEnemyDetected true and periodicThink false give a concurrent command
            // with two children, the scanner wait and the propagation sequence.
            if (m_ThinkOnEnemyDetected)
            {
                var command = new TCommandConcurrent();
                
                command.List = new global::Common.Generic.TList<TCommand>();
                
                command.List.Add(new TCommandWaitEnemyDetectedOnScanner());
                command.List.Add(CreatePropagatePositionOrientationCommand());
                if (m_PeriodicThink)
                {
                	command.List.Add(new TCommandPeriodicThink(0.5, 0.5));
                }
                
                m_Command = command;
            }
            else
            {
            	if (m_PeriodicThink)
            	{
                	m_Command = new TCommandPeriodicThink(0.5, 0.5);
            	}
            	else
            	{
            		m_Command = new TCommandSleep();
            	}
            }
        }
        
        public override void Build(TStateType stateType)
		{
	        stateType.CreateWaitingCommandOnMasterOrSlaveOnly = DoNothing_CreateWaitingCommandFunction;
		}
		
		private TCommand m_Command;

	    private TCommand DoNothing_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
	    {
	        return m_Command;
        }
    }
}
